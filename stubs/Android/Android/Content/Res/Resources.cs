// Stands in for Mono.Android's Android.Content.Res.Resources and the installed package behind it:
// resource ids come from the app's generated Resource class (named by its ResourceDesigner
// attribute), values from its Resources/values/*.xml, drawables from Resources/drawable*/, the
// package name from AndroidManifest.xml, all shipped beside the app's assembly.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;
using Android.Runtime;
using Android.Util;

namespace Android.Content.Res
{
    public sealed class Resources : Java.Lang.Object
    {
        /// <summary>The framework's own resources ("android" package) the app may look up.</summary>
        static readonly (string type, string name, string value)[] system =
        {
            ("dimen", "status_bar_height", "24dp"),
        };

        readonly string folder;
        readonly Dictionary<int, (string type, string name)> byId = new Dictionary<int, (string, string)>();
        readonly Dictionary<(string type, string name), int> byName = new Dictionary<(string, string), int>();
        readonly Dictionary<(string type, string name), string> values = new Dictionary<(string, string), string>();

        internal Resources(string folder, Type designer)
        {
            this.folder = folder;
            for (int i = 0; i < system.Length; i++)
            {
                Add(0x01050000 + i, "android:" + system[i].type, system[i].name);
                values[("android:" + system[i].type, system[i].name)] = system[i].value;
            }
            foreach (Type kind in designer?.GetNestedTypes() ?? new Type[0])
            {
                foreach (FieldInfo field in kind.GetFields(BindingFlags.Public | BindingFlags.Static))
                {
                    if (field.FieldType == typeof(int))
                    {
                        Add((int)field.GetValue(null), kind.Name.ToLowerInvariant(), field.Name);
                    }
                }
            }
            foreach (string file in Directory.Exists(Path.Combine(folder, "values")) ? Directory.GetFiles(Path.Combine(folder, "values"), "*.xml") : new string[0])
            {
                foreach (XElement element in XDocument.Load(file).Root.Elements())
                {
                    string type = element.Name.LocalName == "item" ? (string)element.Attribute("type") : element.Name.LocalName;
                    values[(type, Key((string)element.Attribute("name")))] = element.Value;
                }
            }
        }

        public DisplayMetrics DisplayMetrics { get; } = Views.Display.AppMetrics();

        /// <summary>The id of a named resource, 0 when the package has none.</summary>
        public int GetIdentifier(string name, string defType, string defPackage)
        {
            string type = defPackage == "android" ? "android:" + defType : defType;
            return byName.TryGetValue((type, Key(name)), out int id) ? id : 0;
        }

        /// <summary>
        /// The text of a resource; a value that is not a string is given as Android coerces it
        /// (a colour #RRGGBB reads "#ffrrggbb").
        /// </summary>
        public string GetString(int resId)
        {
            var (type, name) = Find(resId);
            string value = Value(type, name).Trim();
            if (type == "color")
            {
                return "#" + ColorValue(value).ToString("x8");
            }
            return type == "string" ? Unescape(value) : value;
        }

        public int GetDimensionPixelSize(int resId)
        {
            var (type, name) = Find(resId);
            string value = Value(type, name).Trim();
            string unit = new string(value.SkipWhile(c => char.IsDigit(c) || c == '.').ToArray());
            float number = float.Parse(value.Substring(0, value.Length - unit.Length), CultureInfo.InvariantCulture);
            float px = unit switch
            {
                "dp" or "dip" => number * DisplayMetrics.Density,
                _ => throw new NotFoundException("Resource ID #0x" + resId.ToString("x") + " type " + unit + " is not valid"),
            };
            // Rounded as Android does: at least one pixel for a non-zero size.
            int size = (int)(px + 0.5f);
            return size != 0 || number == 0 ? size : (number > 0 ? 1 : -1);
        }

        /// <summary>The file of a drawable resource.</summary>
        internal string OpenDrawable(int resId)
        {
            var (type, name) = Find(resId);
            string file = Directory.Exists(folder)
                ? Directory.GetDirectories(folder, type + "*").SelectMany(d => Directory.GetFiles(d, name + ".*")).FirstOrDefault()
                : null;
            return file ?? throw new NotFoundException("Resource ID #0x" + resId.ToString("x"));
        }

        void Add(int id, string type, string name)
        {
            byId[id] = (type, name);
            byName[(type, name)] = id;
        }

        (string type, string name) Find(int resId)
        {
            return byId.TryGetValue(resId, out var found) ? found : throw new NotFoundException("Resource ID #0x" + resId.ToString("x"));
        }

        string Value(string type, string name)
        {
            return values.TryGetValue((type, name), out string value) ? value
                : throw new NotFoundException("Resource " + type + "/" + name + " has no value");
        }

        /// <summary>A resource name as its Resource field is named ("MainTheme.Base" is MainTheme_Base).</summary>
        static string Key(string name)
        {
            return name.Replace('.', '_').Replace('-', '_');
        }

        static int ColorValue(string value)
        {
            string hex = value.TrimStart('#');
            uint argb = uint.Parse(hex, NumberStyles.HexNumber);
            return (int)(hex.Length == 6 ? argb | 0xff000000 : argb);
        }

        static string Unescape(string value)
        {
            if (value.Length >= 2 && value[0] == '"' && value[value.Length - 1] == '"')
            {
                value = value.Substring(1, value.Length - 2);
            }
            return value.Replace("\\'", "'").Replace("\\\"", "\"").Replace("\\n", "\n");
        }

        public class NotFoundException : Exception
        {
            public NotFoundException(string message)
                : base(message)
            {
            }
        }
    }

    /// <summary>The installed app: its package name and resources.</summary>
    sealed class AppPackage
    {
        public string Name { get; private set; }

        public Resources Resources { get; private set; }

        /// <summary>
        /// The app is the loaded assembly whose Resource class is marked for the application (it
        /// is loaded once its Application or Activity class is made).
        /// </summary>
        public static AppPackage Load()
        {
            Assembly app = AppDomain.CurrentDomain.GetAssemblies().FirstOrDefault(a => a.GetCustomAttribute<ResourceDesignerAttribute>()?.IsApplication == true);
            string folder = app != null ? Path.GetDirectoryName(app.Location) : AppContext.BaseDirectory;
            string manifest = Path.Combine(folder, "AndroidManifest.xml");
            string name = File.Exists(manifest) ? (string)XDocument.Load(manifest).Root.Attribute("package") : null;
            name ??= app?.GetName().Name.ToLowerInvariant() ?? "app";
            Type designer = app?.GetType(app.GetCustomAttribute<ResourceDesignerAttribute>().FullName);
            return new AppPackage
            {
                Name = name,
                Resources = new Resources(Path.Combine(folder, "Resources"), designer),
            };
        }
    }

    public sealed class Configuration : Java.Lang.Object
    {
    }

    public sealed class ColorStateList : Java.Lang.Object
    {
        ColorStateList(int color)
        {
            DefaultColor = color;
        }

        public int DefaultColor { get; }

        public static ColorStateList ValueOf(Graphics.Color color)
        {
            return new ColorStateList(color.ToArgb());
        }
    }
}
