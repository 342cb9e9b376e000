// Stand-in for Android.Content.Res (Mono.Android): Resources reads the app's values (strings,
// colours, dimensions, arrays) from the XML files under HostEnvironment.ResourceDirectory and
// maps ids to names through the app's generated Resource class (HostEnvironment.ResourceClass).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Text.RegularExpressions;
using System.Xml.Linq;
using Android.App;
using Android.Graphics.Drawables;
using Android.Util;

namespace Android.Content.Res
{
    public enum Orientation { Undefined = 0, Portrait = 1, Landscape = 2, Square = 3 }

    public class Configuration : Java.Lang.Object
    {
        public Orientation Orientation { get; set; } = Orientation.Landscape;
        public int ScreenWidthDp { get; set; } = 1280;
        public int ScreenHeightDp { get; set; } = 800;
        public int SmallestScreenWidthDp { get; set; } = 800;
        public int DensityDpi { get; set; } = 160;
        public float FontScale { get; set; } = 1;
        public Java.Util.Locale Locale { get; set; } = Java.Util.Locale.Default;
    }

    public class ColorStateList : Java.Lang.Object
    {
        public ColorStateList(int[][] states, int[] colors) { Colors = colors; }
        public int[] Colors { get; }
        public int DefaultColor => Colors.Length > 0 ? Colors[0] : 0;
        public static ColorStateList ValueOf(Android.Graphics.Color color) => new ColorStateList(new[] { new int[0] }, new[] { color.ToArgb() });
    }

    public class Resources : Java.Lang.Object
    {
        static Resources _instance;
        internal static Resources Instance => _instance ??= new Resources();
        internal static void Reset() => _instance = null;

        readonly Dictionary<int, (string type, string name)> _names = new Dictionary<int, (string, string)>();
        readonly Dictionary<(string type, string name), int> _ids = new Dictionary<(string, string), int>();
        readonly Dictionary<(string type, string name), object> _values = new Dictionary<(string, string), object>();

        public DisplayMetrics DisplayMetrics { get; } = new DisplayMetrics();
        public Configuration Configuration { get; } = new Configuration();

        Resources()
        {
            AddIds(typeof(Android.Resource), "android:");
            if (HostEnvironment.ResourceClass != null)
                AddIds(HostEnvironment.ResourceClass, "");
            var values = Path.Combine(HostEnvironment.ResourceDirectory, "values");
            if (Directory.Exists(values))
                foreach (var file in Directory.GetFiles(values, "*.xml").OrderBy(f => f))
                    LoadValues(XDocument.Load(file).Root);
        }

        static string TypeName(string nested) => nested switch
        {
            "Attribute" => "attr", "Dimension" => "dimen", "Boolean" => "bool", "Integer" => "integer",
            _ => nested.ToLowerInvariant(),
        };

        void AddIds(Type resource, string prefix)
        {
            foreach (var nested in resource.GetNestedTypes())
                foreach (var f in nested.GetFields(BindingFlags.Public | BindingFlags.Static).Where(f => f.FieldType == typeof(int)))
                {
                    var key = (prefix + TypeName(nested.Name), f.Name);
                    var id = (int)f.GetValue(null);
                    _names.TryAdd(id, key);
                    _ids[key] = id;
                }
        }

        void LoadValues(XElement root)
        {
            foreach (var e in root.Elements())
            {
                var name = (string)e.Attribute("name");
                if (name == null) continue;
                var type = e.Name.LocalName;
                if (type == "item") type = (string)e.Attribute("type") ?? "item";
                switch (type)
                {
                    case "string-array": case "array": case "integer-array":
                        _values[("array", name)] = e.Elements("item").Select(i => Unescape(i.Value)).ToArray(); break;
                    case "plurals":
                        _values[("plurals", name)] = e.Elements("item").ToDictionary(i => (string)i.Attribute("quantity"), i => Unescape(i.Value)); break;
                    case "style":
                        break;
                    default:
                        _values[(type, name)] = type == "string" ? Unescape(e.Value) : e.Value.Trim(); break;
                }
            }
        }

        static string Unescape(string s)
        {
            s = s.Trim();
            if (s.Length >= 2 && s[0] == '"' && s[s.Length - 1] == '"') s = s.Substring(1, s.Length - 2);
            var sb = new StringBuilder();
            for (int i = 0; i < s.Length; i++)
            {
                if (s[i] == '\\' && i + 1 < s.Length)
                {
                    var c = s[++i];
                    sb.Append(c == 'n' ? '\n' : c == 't' ? '\t' : c);
                }
                else sb.Append(s[i]);
            }
            return sb.ToString();
        }

        internal (string type, string name) NameOf(int id)
            => _names.TryGetValue(id, out var n) ? n : throw new NotFoundException("Resource ID #0x" + id.ToString("x"));

        internal bool TryIdOf(string type, string name, out int id) => _ids.TryGetValue((type, name), out id);

        // Resolves "@string/x", "@android:color/y", "@+id/z" and plain values.
        internal string Resolve(string value)
        {
            for (int depth = 0; depth < 10 && value != null && value.StartsWith("@") && value.Contains('/'); depth++)
            {
                var reference = value.TrimStart('@', '+');
                var slash = reference.IndexOf('/');
                var type = reference.Substring(0, slash);
                var name = reference.Substring(slash + 1);
                if (!_values.TryGetValue((type, name), out var v)) return value;
                value = v as string;
            }
            return value;
        }

        internal int ReferenceId(string value)
        {
            var reference = value.TrimStart('@', '+');
            var slash = reference.IndexOf('/');
            if (slash < 0) return 0;
            return TryIdOf(reference.Substring(0, slash), reference.Substring(slash + 1), out var id) ? id : 0;
        }

        object Value(int id, string expected)
        {
            var key = NameOf(id);
            if (_values.TryGetValue(key, out var v)) return v is string s ? Resolve(s) : v;
            // A framework resource with no value in the app's files gives its own name here, or
            // transparent for a colour. Android reads the framework's real value.
            if (key.type.StartsWith("android:")) return key.type.EndsWith("color") ? "#00000000" : key.name;
            throw new NotFoundException($"{expected} resource {key.type}/{key.name} has no value");
        }

        public string GetString(int id) => (string)Value(id, "String");
        public string GetString(int id, params object[] formatArgs) => JavaFormat(GetString(id), formatArgs);
        public string GetText(int id) => GetString(id);
        public string[] GetStringArray(int id) => (string[])Value(id, "Array");
        public string GetQuantityString(int id, int quantity, params object[] formatArgs)
        {
            var forms = (Dictionary<string, string>)Value(id, "Plurals");
            // Only "one" (for exactly 1) and "other" are chosen here. Android picks the form by
            // the locale's plural rules, which can also give "zero", "two", "few" or "many".
            var form = forms.TryGetValue(quantity == 1 ? "one" : "other", out var f) ? f : forms.Values.First();
            return JavaFormat(form, formatArgs);
        }

        public int GetColor(int id) => ParseColor((string)Value(id, "Color"));
        public int GetColor(int id, Theme theme) => GetColor(id);
        // A colour, or (for a selector drawable) its default: black.
        public ColorStateList GetColorStateList(int id)
            => new ColorStateList(new[] { new int[0] }, new[] { _values.TryGetValue(NameOf(id), out var v) && v is string s ? ParseColor(Resolve(s)) : unchecked((int)0xFF000000) });
        public ColorStateList GetColorStateList(int id, Theme theme) => GetColorStateList(id);
        public int GetInteger(int id) => int.Parse((string)Value(id, "Integer"), CultureInfo.InvariantCulture);
        public bool GetBoolean(int id) => bool.Parse((string)Value(id, "Boolean"));
        public float GetDimension(int id) => ParseDimension((string)Value(id, "Dimension"), DisplayMetrics);
        /// <summary>
        /// Math.Round can give 0 for a small nonzero size here. Android gives at least one pixel
        /// for any nonzero size.
        /// </summary>
        public int GetDimensionPixelSize(int id) => (int)Math.Round(GetDimension(id));
        public int GetDimensionPixelOffset(int id) => (int)GetDimension(id);

        public Drawable GetDrawable(int id) => GetDrawable(id, null);
        public Drawable GetDrawable(int id, Theme theme)
        {
            var key = NameOf(id);
            if (key.type.EndsWith("color")) return new ColorDrawable(new Android.Graphics.Color(GetColor(id)));
            return new BitmapDrawable(DecodeFile(key)) { ResourceId = id };
        }

        // The bitmap of a drawable's file (its size read from the file; 1x1 when it has none).
        internal Android.Graphics.Bitmap DecodeFile(int id) => DecodeFile(NameOf(id));

        static Android.Graphics.Bitmap DecodeFile((string type, string name) key)
        {
            var folder = Path.Combine(HostEnvironment.ResourceDirectory, key.type);
            var file = Directory.Exists(folder) ? Directory.GetFiles(folder, key.name + ".*").FirstOrDefault() : null;
            return (file != null ? Android.Graphics.BitmapFactory.DecodeFile(file) : null) ?? Android.Graphics.BitmapFactory.DecodeByteArray(new byte[1], 0, 1);
        }

        public Stream OpenRawResource(int id)
        {
            var key = NameOf(id);
            var folder = Path.Combine(HostEnvironment.ResourceDirectory, key.type);
            var file = Directory.Exists(folder) ? Directory.GetFiles(folder, key.name + ".*").FirstOrDefault() : null;
            return file != null ? File.OpenRead(file) : throw new NotFoundException("raw/" + key.name);
        }

        /// <summary>
        /// defPackage is ignored here, and a name written as "type/name" is not split, unlike
        /// Android.
        /// </summary>
        public int GetIdentifier(string name, string defType, string defPackage)
            => TryIdOf(defType, name, out var id) ? id : 0;

        public string GetResourceName(int id) { var k = NameOf(id); return k.type + "/" + k.name; }
        public string GetResourceEntryName(int id) => NameOf(id).name;

        internal static int ParseColor(string value)
        {
            var hex = value.Trim().TrimStart('#');
            if (hex.Length == 3 || hex.Length == 4) hex = string.Concat(hex.Select(c => new string(c, 2)));
            var argb = uint.Parse(hex, NumberStyles.HexNumber);
            if (hex.Length == 6) argb |= 0xFF000000;
            return unchecked((int)argb);
        }

        internal static float ParseDimension(string value, DisplayMetrics metrics)
        {
            var m = Regex.Match(value.Trim(), @"^(-?[\d.]+)\s*([a-z]*)$");
            if (!m.Success) return 0;
            var n = float.Parse(m.Groups[1].Value, CultureInfo.InvariantCulture);
            return m.Groups[2].Value switch
            {
                "dp" or "dip" => n * metrics.Density,
                "sp" => n * metrics.ScaledDensity,
                _ => n,
            };
        }

        // Fills a Java format string (%s, %d, %1$s, %.1f, %%, %n) with the arguments.
        internal static string JavaFormat(string format, object[] args)
        {
            if (format == null || args == null) return format;
            int next = 0;
            return Regex.Replace(format, @"%(\d+\$)?([-#+ 0,(]*)(\d+)?(\.\d+)?([a-zA-Z%])", m =>
            {
                var conv = m.Groups[5].Value;
                if (conv == "%") return "%";
                if (conv == "n") return "\n";
                int index = m.Groups[1].Success ? int.Parse(m.Groups[1].Value.TrimEnd('$')) - 1 : next++;
                var arg = index < args.Length ? args[index] : null;
                if (arg is Java.Lang.Object o) arg = Java.Lang.Object.Unwrap(o);
                var precision = m.Groups[4].Success ? m.Groups[4].Value.Substring(1) : null;
                string text = conv switch
                {
                    "d" => Convert.ToInt64(arg, CultureInfo.InvariantCulture).ToString(m.Groups[2].Value.Contains(',') ? "N0" : "D", CultureInfo.InvariantCulture),
                    "f" => Convert.ToDouble(arg, CultureInfo.InvariantCulture).ToString("F" + (precision ?? "6"), CultureInfo.InvariantCulture),
                    "x" or "X" => Convert.ToInt64(arg, CultureInfo.InvariantCulture).ToString(conv),
                    _ => arg?.ToString() ?? "null",
                };
                if (m.Groups[3].Success)
                {
                    var width = int.Parse(m.Groups[3].Value);
                    text = m.Groups[2].Value.Contains('-') ? text.PadRight(width) : text.PadLeft(width, m.Groups[2].Value.Contains('0') ? '0' : ' ');
                }
                return text;
            });
        }

        public class Theme : Java.Lang.Object
        {
            /// <summary>
            /// Styles are neither loaded nor applied in this stub.
            /// </summary>
            public void ApplyStyle(int resId, bool force) { }
        }

        public class NotFoundException : Exception
        {
            public NotFoundException(string message) : base(message) { }
        }
    }
}
