// Stands in for Mono.Android's Org.Json.JSONObject: name/value pairs written as compact JSON.
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;

namespace Org.Json
{
    public class JSONObject : Java.Lang.Object
    {
        readonly List<KeyValuePair<string, string>> values = new List<KeyValuePair<string, string>>();

        public JSONObject Put(string name, string value)
        {
            // A key put again moves to the end here, while Android's JSONObject keeps its first
            // place.
            values.RemoveAll(v => v.Key == name);
            if (value != null)
            {
                values.Add(new KeyValuePair<string, string>(name, value));
            }
            return this;
        }

        public override string ToString()
        {
            return "{" + string.Join(",", values.Select(v => Quote(v.Key) + ":" + Quote(v.Value))) + "}";
        }

        static string Quote(string text)
        {
            return JsonSerializer.Serialize(text);
        }
    }
}
