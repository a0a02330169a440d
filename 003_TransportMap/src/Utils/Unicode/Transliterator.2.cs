using System.Collections.Generic;
using System.Text;
using System.Linq;

namespace TransportMap.Utils.Unicode
{
    public static partial class Transliterator
    {
        private static readonly Dictionary<int, string[]> characters;

        /// <summary>
        /// Characters below 128 pass through unchanged; any other character whose high byte has no
        /// table entry is dropped. A null or empty input gives an empty string.
        /// </summary>
        public static string Translit(this string input, int? tempStringBuilderCapacity = null)
        {
            if (string.IsNullOrEmpty(input))
                return "";

            if (input.All(x => x < 128))
                return input;

            // The default capacity of twice the input length leaves room for characters that map
            // to more than one letter.
            var sb = new StringBuilder(tempStringBuilderCapacity ?? input.Length * 2);
            foreach (var ch in input)
            {
                if (ch < 128)
                {
                    sb.Append(ch);
                }
                else
                {
                    // The high byte selects a table of 256 mappings and the low byte indexes into
                    // it, so each table must hold 256 entries.
                    int index1 = ch >> 8;
                    int index2 = ch & 255;

                    if (characters.TryGetValue(index1, out string[] mappings))
                        sb.Append(mappings[index2]);
                }
            }

            return sb.ToString();
        }

        public static string Translit(this char c)
        {
            if (c < 128)
                return new string(c, 1);

            int index1 = c >> 8;
            int index2 = c & 255;

            if (characters.TryGetValue(index1, out string[] mappings))
                return mappings[index2];

            return "";
        }
    }
}
