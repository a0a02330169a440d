/*
 * Pulls a value out of a string with a regular expression and converts it, returning success or
 * failure instead of throwing.
 */
using System.Globalization;
using System.Text.RegularExpressions;

namespace TransportMap.Scripting
{
    public class ScriptParser
    {
        /// <summary>
        /// Reads the first capture group and parses it with the invariant culture, so '.' is the
        /// decimal mark. Value "w=12.5" with regex "w=([0-9.]+)" gives 12.5. No match, or a parse
        /// failure, returns false with result 0.
        /// </summary>
        public static bool TryParse(string value, string regex, out double result)
        {
            result = 0;
            var val = ValueMatched(value, regex);
            if (val == null)
                return false;

            try
            {
                result = double.Parse(val, CultureInfo.InvariantCulture);
                return true;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Same as the double overload, except that 12.5 fails to parse as an int and gives false.
        /// </summary>
        public static bool TryParse(string value, string regex, out int result)
        {
            result = 0;
            var val = ValueMatched(value, regex);
            if (val == null)
                return false;

            try
            {
                result = int.Parse(val, CultureInfo.InvariantCulture);
                return true;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Any match succeeds and returns the captured text as is.
        /// </summary>
        public static bool TryParse(string value, string regex, out string result)
        {
            result = null;
            var val = ValueMatched(value, regex);
            if (val == null)
                return false;

            result = val;
            return true;
        }

        /// <summary>
        /// Returns group 1 of the first match, or null when the pattern does not match.
        /// </summary>
        public static string ValueMatched(string value, string regex)
        {
            var match = Regex.Match(value, regex);
            if (match != null && match.Success)
            {
                return match.Groups[1].Value;
            }

            return null;
        }
    }
}
