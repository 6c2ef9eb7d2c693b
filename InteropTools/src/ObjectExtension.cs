using Newtonsoft.Json;
using System.Collections.Generic;

namespace InteropTools
{
    public static class ObjectExtension
    {
        /// <summary>
        /// The text of a member of the host's input: a key of the dictionary edge-js hands over
        /// or, failing that, a public property. Null when the member is absent.
        /// </summary>
        public static string GetPropValue(this object input, string name)
        {
            if (input is IDictionary<string, object> dictionary)
            {
                return dictionary.TryGetValue(name, out var value) ? value?.ToString() : null;
            }

            return input?.GetType().GetProperty(name)?.GetValue(input)?.ToString();
        }

        public static string AsJson(this object input)
        {
            return JsonConvert.SerializeObject(input);
        }

        /// <summary>
        /// Fills this object's properties from the JSON; members the JSON lacks keep their values.
        /// </summary>
        public static void LoadPropertiesFromJson(this object input, string json)
        {
            JsonConvert.PopulateObject(json, input);
        }
    }
}
