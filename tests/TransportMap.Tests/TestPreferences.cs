/*
 * Keeps settings in a dictionary keyed by name and returns the given default for a name that was
 * never set.
 */
using System.Collections.Generic;
using TransportMap.Data;

namespace TransportMap.Tests
{
    /// <summary>Test-only settings kept in memory, standing in for the platform's preferences.</summary>
    class TestPreferences : IPreferences
    {
        readonly Dictionary<string, object> values = new Dictionary<string, object>();

        /// <summary>
        /// The stored object is cast to the requested type, so a value must be read as the type it
        /// was stored as: an int saved by SetInt and read through GetLong fails the unboxing cast
        /// with InvalidCastException.
        /// </summary>
        T Get<T>(string name, T defaultValue) => values.TryGetValue(name, out var v) ? (T)v : defaultValue;

        public string GetString(string name, string defaultValue = null) => Get(name, defaultValue);
        public void SetString(string name, string value) => values[name] = value;
        public bool GetBool(string name, bool defaultValue = false) => Get(name, defaultValue);
        public void SetBool(string name, bool value) => values[name] = value;
        public int GetInt(string name, int defaultValue = 0) => Get(name, defaultValue);
        public void SetInt(string name, int value) => values[name] = value;
        public long GetLong(string name, long defaultValue = 0) => Get(name, defaultValue);
        public void SetLong(string name, long value) => values[name] = value;
    }
}
