using System;
using System.Security.Cryptography;
using System.Text;

namespace InteropTools
{
    /// <summary>
    /// Text protected for the current user, as base64.
    /// </summary>
    public static class Encryption
    {
        public static string Encrypt(string text)
        {
            return Convert.ToBase64String(ProtectedData.Protect(Encoding.UTF8.GetBytes(text), null, DataProtectionScope.CurrentUser));
        }

        /// <summary>
        /// False, leaving the text as it was, when it cannot be decrypted.
        /// </summary>
        public static bool Decrypt(ref string text)
        {
            try
            {
                text = Encoding.UTF8.GetString(ProtectedData.Unprotect(Convert.FromBase64String(text), null, DataProtectionScope.CurrentUser));
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }
    }
}
