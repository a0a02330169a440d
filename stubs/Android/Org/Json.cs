// Stands in for Mono.Android's Org.Json.JSONObject: name/value pairs written as Android's
// JSONObject writes them (compact, '/' escaped).
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace Org.Json
{
    public class JSONObject : Java.Lang.Object
    {
        readonly List<KeyValuePair<string, string>> values = new List<KeyValuePair<string, string>>();

        public JSONObject Put(string name, string value)
        {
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
            var sb = new StringBuilder("\"");
            foreach (char c in text)
            {
                switch (c)
                {
                    case '"': case '\\': case '/': sb.Append('\\').Append(c); break;
                    case '\t': sb.Append("\\t"); break;
                    case '\b': sb.Append("\\b"); break;
                    case '\n': sb.Append("\\n"); break;
                    case '\r': sb.Append("\\r"); break;
                    case '\f': sb.Append("\\f"); break;
                    default:
                        if (c <= 0x1F)
                        {
                            sb.Append("\\u").Append(((int)c).ToString("x4"));
                        }
                        else
                        {
                            sb.Append(c);
                        }
                        break;
                }
            }
            return sb.Append('"').ToString();
        }
    }
}
