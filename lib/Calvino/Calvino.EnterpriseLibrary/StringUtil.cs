using System.Collections.Generic;

namespace Calvino.EnterpriseLibrary
{
    public static class StringUtil
    {
        /// <summary>
        /// The value stored under the key, or null when the key is missing.
        /// </summary>
        public static string GetDictionaryValueByKey(this Dictionary<string, string> dictionary, string key)
        {
            string value;
            return dictionary.TryGetValue(key, out value) ? value : null;
        }
    }
}
