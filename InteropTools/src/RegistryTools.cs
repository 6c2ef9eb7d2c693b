/*
 * Reads, writes and deletes values and keys under HKEY_CURRENT_USER; each method opens the key for
 * that one call and disposes it.
 */
using Microsoft.Win32;
using System.Collections.Generic;
using System.Linq;

namespace InteropTools
{
    /// <summary>
    /// Values under HKEY_CURRENT_USER\key.
    /// </summary>
    public static class RegistryTools
    {
        public static List<string> CurrentUserEnumValues(string key)
        {
            using (var registryKey = Registry.CurrentUser.OpenSubKey(key))
            {
                // A key that does not exist gives an empty list, not null.
                return registryKey?.GetValueNames().ToList() ?? new List<string>();
            }
        }

        public static string CurrentUserReadValue(string key, string name)
        {
            using (var registryKey = Registry.CurrentUser.OpenSubKey(key))
            {
                // Null when the key or the value is absent; a value that is not a string comes
                // back through ToString.
                return registryKey?.GetValue(name)?.ToString();
            }
        }

        public static void CurrentUserWriteValue(string key, string name, string value)
        {
            // CreateSubKey opens the key or creates it, so the write does not depend on the key
            // already existing.
            using (var registryKey = Registry.CurrentUser.CreateSubKey(key))
            {
                registryKey.SetValue(name, value);
            }
        }

        public static void CurrentUserDeleteValue(string key, string name)
        {
            using (var registryKey = Registry.CurrentUser.OpenSubKey(key, true))
            {
                // The key is opened writable; a missing key is skipped by the null check, and
                // false makes a missing value no error.
                registryKey?.DeleteValue(name, false);
            }
        }

        public static void CurrentUserDeleteKey(string key)
        {
            // With false, deleting a key that does not exist is not an error.
            Registry.CurrentUser.DeleteSubKeyTree(key, false);
        }
    }
}
