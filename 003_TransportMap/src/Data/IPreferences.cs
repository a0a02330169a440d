/*
 * Typed key-value storage contract with a getter and a setter for each of string, bool, int and
 * long; each getter takes a fallback default.
 */
namespace TransportMap.Data
{
    public interface IPreferences
    {
        // string
        string GetString(string name, string defaultValue = null);
        void SetString(string name, string value);
        // bool
        bool GetBool(string name, bool defaultValue = false);
        void SetBool(string name, bool value);
        // int
        int GetInt(string name, int defaultValue = 0);
        void SetInt(string name, int value);
        // long
        long GetLong(string name, long defaultValue = 0);
        void SetLong(string name, long value);
    }
}
