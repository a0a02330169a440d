/*
 * Reduces text to ASCII for search. Each UTF-16 code unit at or above 128 is split into a high
 * byte, which selects a 256-entry block in a static table, and a low byte, which indexes the
 * replacement string within that block. Code units below 128 pass through unchanged, and those
 * whose block has no table key contribute nothing. The string and char extensions share the same
 * table and lookup.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace TransportMap.Utils.Unicode
{
    /// <summary>
    /// Transliterates most unicode characters into a set ASCII characters, in order to simplify search
    /// </summary>
    public static partial class Transliterator
    {
        /// <summary>
        /// Keyed by the high byte of a code unit. Each array must hold exactly 256 strings, because
        /// the low byte can index it anywhere from 0 to 255, and an empty string means the
        /// character is removed. Adding a block means adding a key with a full 256-entry array.
        /// </summary>
        private static readonly Dictionary<int, String[]> characters = new Dictionary<int, String[]>
        {
            // Latin-1: entries below 128 are never looked up; letters lose their marks, other
            // signs are dropped.
            { 0x00, new[]
            {
                "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", // U+0000
                "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", // U+0010
                "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", // U+0020
                "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", // U+0030
                "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", // U+0040
                "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", // U+0050
                "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", // U+0060
                "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", // U+0070
                "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", // U+0080
                "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", // U+0090
                " ", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", // U+00A0
                "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", // U+00B0
                "A", "A", "A", "A", "A", "A", "AE", "C", "E", "E", "E", "E", "I", "I", "I", "I", // U+00C0
                "D", "N", "O", "O", "O", "O", "O", "", "O", "U", "U", "U", "U", "Y", "TH", "ss", // U+00D0
                "a", "a", "a", "a", "a", "a", "ae", "c", "e", "e", "e", "e", "i", "i", "i", "i", // U+00E0
                "d", "n", "o", "o", "o", "o", "o", "", "o", "u", "u", "u", "u", "y", "th", "y" // U+00F0
            } },
            // Latin Extended-A (Polish ą ć ę ł ń ś ź ż among them); Extended-B is dropped.
            { 0x01, new[]
            {
                "A", "a", "A", "a", "A", "a", "C", "c", "C", "c", "C", "c", "C", "c", "D", "d", // U+0100
                "D", "d", "E", "e", "E", "e", "E", "e", "E", "e", "E", "e", "G", "g", "G", "g", // U+0110
                "G", "g", "G", "g", "H", "h", "H", "h", "I", "i", "I", "i", "I", "i", "I", "i", // U+0120
                "I", "i", "IJ", "ij", "J", "j", "K", "k", "k", "L", "l", "L", "l", "L", "l", "L", // U+0130
                "l", "L", "l", "N", "n", "N", "n", "N", "n", "n", "N", "n", "O", "o", "O", "o", // U+0140
                "O", "o", "OE", "oe", "R", "r", "R", "r", "R", "r", "S", "s", "S", "s", "S", "s", // U+0150
                "S", "s", "T", "t", "T", "t", "T", "t", "U", "u", "U", "u", "U", "u", "U", "u", // U+0160
                "U", "u", "U", "u", "W", "w", "Y", "y", "Y", "Z", "z", "Z", "z", "Z", "z", "s", // U+0170
                "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", // U+0180
                "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", // U+0190
                "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", // U+01A0
                "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", // U+01B0
                "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", // U+01C0
                "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", // U+01D0
                "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", // U+01E0
                "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "" // U+01F0
            } }
        };

        public static string Translit(this string input, int? tempStringBuilderCapacity = null)
        {
            // Null and empty input both yield an empty string, never null.
            if (string.IsNullOrEmpty(input))
                return "";

            // Pure ASCII input is returned as the same instance, which skips the builder
            // allocation.
            if (input.All(x => x < 128))
                return input;

            // Replacements can be two characters long, so the default initial capacity is twice
            // the input length. The builder still grows if a caller-supplied capacity is too
            // small.
            var sb = new StringBuilder(tempStringBuilderCapacity ?? input.Length * 2);
            // Iterates UTF-16 code units, so a character outside the Basic Multilingual Plane
            // arrives as two surrogates. Their high bytes (0xD8 to 0xDF) have no table key, so
            // both are dropped.
            foreach (var ch in input)
            {
                if (ch < 128)
                {
                    sb.Append(ch);
                }
                else
                {
                    // For example, U+0142 gives high byte 1 and low byte 0x42, so entry 66 of the
                    // block-1 array is appended.
                    int highByte = ch >> 8;
                    int lowByte = ch & 255;

                    // Characters in blocks without a key, such as U+0416 with high byte 4, are
                    // skipped without any output.
                    if (characters.TryGetValue(highByte, out string[] mappings))
                        sb.Append(mappings[lowByte]);
                }
            }

            return sb.ToString();
        }

        public static string Translit(this char c)
        {
            // Mirrors the string overload for a single code unit, so ASCII comes back as a
            // one-character string.
            if (c < 128)
                return new string(c, 1);

            int highByte = c >> 8;
            int lowByte = c & 255;

            if (characters.TryGetValue(highByte, out string[] mappings))
                return mappings[lowByte];

            // Unmapped blocks yield an empty string, matching how the string overload removes such
            // characters.
            return "";
        }
    }
}
