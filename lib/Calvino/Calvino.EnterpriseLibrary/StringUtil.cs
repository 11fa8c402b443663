using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;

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
        /// The value's letters and digits only.
        /// </summary>
        public static string StripNonAlphaNumericCharacters(this string value)
        {
            return value.ToStringAlphaNumericOnly();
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
        /// The value as a CSV field: quoted, its quotes doubled, when it holds a comma, a quote or a line break; empty
        /// when null.
        /// </summary>
        public static string ToStringForCsvFile(this string value)
        {
            if (value == null)
                return "";
            return value.IndexOfAny(new[] { ',', '"', '\r', '\n' }) < 0 ? value : "\"" + value.Replace("\"", "\"\"") + "\"";
        }

        /// <summary>
        /// The value without ".com" (a web site's name as the brand's).
        /// </summary>
        public static string StripDotCom(this string value)
        {
            return value == null ? null : Regex.Replace(value, @"\.com\b", "", RegexOptions.IgnoreCase);
        }

        /// <summary>
        /// The value's digits only.
        /// </summary>
        public static string ToDigitsOnly(this string value)
        {
            return new string(value.Where(char.IsDigit).ToArray());
        }

        /// <summary>
        /// The XML without its namespace declarations and prefixes.
        /// </summary>
        public static string StripXMLNamespaces(string xml)
        {
            xml = Regex.Replace(xml, @"\s+xmlns(:\w+)?\s*=\s*(""[^""]*""|'[^']*')", "");
            return Regex.Replace(xml, @"<(/?)\w+:", "<$1");
        }

        /// <summary>
        /// The date's short date, or empty when it has none (for the dates that the database may leave empty).
        /// </summary>
        public static string ToShortDateString(this System.DateTime? value)
        {
            return value.HasValue ? value.Value.ToShortDateString() : "";
        }

        /// <summary>
        /// The date as Jet's API writes dates (ISO 8601 with the offset), or null.
        /// </summary>
        public static string FormatJetDateTime(DateTime? date)
        {
            return date.HasValue ? date.Value.ToString("yyyy-MM-ddTHH:mm:ss.fffffffzzz", CultureInfo.InvariantCulture) : null;
        }

        /// <summary>
        /// The number, or null when there is none.
        /// </summary>
        public static int? NullableInt(object value)
        {
            return value == null || value is DBNull ? (int?)null : Convert.ToInt32(value, CultureInfo.InvariantCulture);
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
