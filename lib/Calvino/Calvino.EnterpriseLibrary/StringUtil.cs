using System.Collections.Generic;
using System.Globalization;
using System.Linq;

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

        /// <summary>
        /// The value as a bool ("true" or "false", any case), or the default when it is neither.
        /// </summary>
        public static bool ToBoolean(this string value, bool defaultValue)
        {
            bool result;
            return bool.TryParse(value, out result) ? result : defaultValue;
        }

        /// <summary>
        /// The value's letters and digits only.
        /// </summary>
        public static string ToStringAlphaNumericOnly(this string value)
        {
            return new string(value.Where(char.IsLetterOrDigit).ToArray());
        }

        /// <summary>
        /// The value as it is stored: trimmed, and null when it is empty.
        /// </summary>
        public static string ToStringForDatabase(this string value)
        {
            return string.IsNullOrWhiteSpace(value) ? null : value.Trim();
        }

        /// <summary>
        /// The value as a text file field: tabs and line breaks made spaces, trimmed; empty when null.
        /// </summary>
        public static string ToStringForTxtFile(this string value)
        {
            return value == null ? "" : value.Replace('\t', ' ').Replace('\r', ' ').Replace('\n', ' ').Trim();
        }

        /// <summary>
        /// Whether the value is a number.
        /// </summary>
        public static bool IsNumber(this string value)
        {
            decimal number;
            return decimal.TryParse(value, NumberStyles.Number, CultureInfo.InvariantCulture, out number);
        }
    
        /// <summary>
        /// The value as a CSV field: quoted, its quotes doubled, when it holds a comma, a quote or a line break; empty when null.
        /// </summary>
        public static string ToStringForCsvFile(this string value)
        {
            if (value == null)
                return "";
            return value.IndexOfAny(new[] { ',', '"', '\r', '\n' }) < 0 ? value : "\"" + value.Replace("\"", "\"\"") + "\"";
        }

        public static string ToNonNullString(this string value)
        {
            return value ?? "";
        }

        public static double ToDouble(this decimal value)
        {
            return (double)value;
        }

        /// <summary>
        /// The value as a double; 0 when it is null.
        /// </summary>
        public static double ToDouble(this decimal? value)
        {
            return (double)(value ?? 0);
        }

        public static double ToDouble(this int value)
        {
            return value;
        }

        /// <summary>
        /// The value as a double; 0 when it is empty or no number.
        /// </summary>
        public static double ToDouble(this string value)
        {
            double result;
            return double.TryParse(value, NumberStyles.Float, CultureInfo.InvariantCulture, out result) ? result : 0;
        }

        /// <summary>
        /// A flag stored as a number: true but for 0.
        /// </summary>
        public static bool? ToBoolean(int value)
        {
            return value != 0;
        }
}
}
