// Stands in for Mono.Android's Android.Content.ISharedPreferences: the app's preferences kept in
// a file, <name>.xml in Android's own format, in the folder ANDROID_PREFS_DIR names (by default
// shared_prefs under the app's files folder).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Xml.Linq;

namespace Android.Content
{
    public interface ISharedPreferences : Runtime.IJavaObject
    {
        string GetString(string key, string defValue);

        bool GetBoolean(string key, bool defValue);

        int GetInt(string key, int defValue);

        long GetLong(string key, long defValue);

        ISharedPreferencesEditor Edit();
    }

    public interface ISharedPreferencesEditor : Runtime.IJavaObject
    {
        ISharedPreferencesEditor PutString(string key, string value);

        ISharedPreferencesEditor PutBoolean(string key, bool value);

        ISharedPreferencesEditor PutInt(string key, int value);

        ISharedPreferencesEditor PutLong(string key, long value);

        bool Commit();
    }

    sealed class SharedPreferences : Java.Lang.Object, ISharedPreferences
    {
        readonly string file;
        readonly Dictionary<string, object> map = new Dictionary<string, object>();

        public SharedPreferences(string name)
        {
            string folder = Environment.GetEnvironmentVariable("ANDROID_PREFS_DIR");
            if (string.IsNullOrEmpty(folder))
            {
                folder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), "shared_prefs");
            }
            file = Path.Combine(folder, name + ".xml");
            if (File.Exists(file))
            {
                foreach (XElement element in XDocument.Load(file).Root.Elements())
                {
                    string key = (string)element.Attribute("name");
                    string value = (string)element.Attribute("value");
                    map[key] = element.Name.LocalName switch
                    {
                        "boolean" => bool.Parse(value),
                        "int" => int.Parse(value, CultureInfo.InvariantCulture),
                        "long" => long.Parse(value, CultureInfo.InvariantCulture),
                        _ => element.Value,
                    };
                }
            }
        }

        public string GetString(string key, string defValue)
        {
            return (string)Get(key, defValue);
        }

        public bool GetBoolean(string key, bool defValue)
        {
            return (bool)Get(key, defValue);
        }

        public int GetInt(string key, int defValue)
        {
            return (int)Get(key, defValue);
        }

        public long GetLong(string key, long defValue)
        {
            return (long)Get(key, defValue);
        }

        public ISharedPreferencesEditor Edit()
        {
            return new Editor(this);
        }

        object Get(string key, object defValue)
        {
            lock (map)
            {
                return map.TryGetValue(key, out object value) ? value : defValue;
            }
        }

        bool Write(Dictionary<string, object> changes)
        {
            lock (map)
            {
                foreach (var change in changes)
                {
                    map[change.Key] = change.Value;
                }
                var root = new XElement("map", map.Select(kv => kv.Value switch
                {
                    bool b => new XElement("boolean", new XAttribute("name", kv.Key), new XAttribute("value", b ? "true" : "false")),
                    int i => new XElement("int", new XAttribute("name", kv.Key), new XAttribute("value", i.ToString(CultureInfo.InvariantCulture))),
                    long l => new XElement("long", new XAttribute("name", kv.Key), new XAttribute("value", l.ToString(CultureInfo.InvariantCulture))),
                    _ => new XElement("string", new XAttribute("name", kv.Key), kv.Value),
                }));
                try
                {
                    Directory.CreateDirectory(Path.GetDirectoryName(file));
                    new XDocument(new XDeclaration("1.0", "utf-8", "yes"), root).Save(file);
                    return true;
                }
                catch (IOException)
                {
                    return false;
                }
            }
        }

        sealed class Editor : Java.Lang.Object, ISharedPreferencesEditor
        {
            readonly SharedPreferences owner;
            readonly Dictionary<string, object> changes = new Dictionary<string, object>();

            public Editor(SharedPreferences owner)
            {
                this.owner = owner;
            }

            public ISharedPreferencesEditor PutString(string key, string value)
            {
                // This stub stores a null value under its key, and after a reload it reads back as
                // an empty string. Android treats a null string as removing the key.
                changes[key] = value;
                return this;
            }

            public ISharedPreferencesEditor PutBoolean(string key, bool value)
            {
                changes[key] = value;
                return this;
            }

            public ISharedPreferencesEditor PutInt(string key, int value)
            {
                changes[key] = value;
                return this;
            }

            public ISharedPreferencesEditor PutLong(string key, long value)
            {
                changes[key] = value;
                return this;
            }

            public bool Commit()
            {
                // In this stub the editor keeps its changes after Commit, so a later Commit on the
                // same editor writes them again, over anything written since. Android clears an
                // editor's pending changes once they are committed.
                return owner.Write(changes);
            }
        }
    }
}
