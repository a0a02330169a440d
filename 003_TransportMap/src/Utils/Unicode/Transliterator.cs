using System;
using System.Collections.Generic;

namespace TransportMap.Utils.Unicode
{
    /// <summary>
    /// Transliterates most unicode characters into a set ASCII characters, in order to simplify search
    /// </summary>
    public static partial class Transliterator
    {
        /// <summary>
        /// Maps character codes to arrays of ASCII replacement strings used to normalize search
        /// text.
        /// </summary>
        private static readonly Dictionary<int, String[]> characters;
    }
}
