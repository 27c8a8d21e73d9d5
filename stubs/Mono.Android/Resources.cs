// Stand-in for the Android resource system: the app's generated Resource class (named by its assembly's
// ResourceDesignerAttribute) gives the id of each resource, and the resource files ship embedded in the app
// assembly under "Resources/<type>/<name>.xml", as an APK carries them. Values (strings, colors, arrays,
// dimensions) are read from Resources/values/*.xml; layouts are inflated by Android.Views.LayoutInflater.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;
using Android.Runtime;

namespace Android.Runtime
{
    /// <summary>The resource table of the running app, built once from its Resource class and embedded files.</summary>
    public static class ResourceTable
    {
        static readonly object _lock = new object();
        static Dictionary<int, Tuple<string, string>> _idToName;      // id -> (type, name), Xamarin type names
        static Dictionary<string, int> _nameToId;                      // "type/name" -> id (names are case-sensitive, as in R)
        static Dictionary<string, int> _nameToIdAnyCase;               // the same, any case (file names, aapt lower-cases them)
        static Assembly _appAssembly;
        static Dictionary<string, XElement> _values;                   // "type/name" (lower case) -> element

        static readonly Dictionary<string, string> XamarinToAapt = new Dictionary<string, string>
        {
            { "Animation", "anim" }, { "Animator", "animator" }, { "Array", "array" }, { "Attribute", "attr" },
            { "Boolean", "bool" }, { "Color", "color" }, { "Dimension", "dimen" }, { "Drawable", "drawable" },
            { "Id", "id" }, { "Integer", "integer" }, { "Layout", "layout" }, { "Menu", "menu" }, { "Mipmap", "mipmap" },
            { "Raw", "raw" }, { "String", "string" }, { "Style", "style" }, { "Xml", "xml" }, { "Font", "font" },
        };

        static void Load()
        {
            lock (_lock)
            {
                if (_idToName != null)
                    return;
                var idToName = new Dictionary<int, Tuple<string, string>>();
                var nameToId = new Dictionary<string, int>(StringComparer.Ordinal);
                var nameToIdAnyCase = new Dictionary<string, int>(StringComparer.OrdinalIgnoreCase);
                foreach (var asm in AppDomain.CurrentDomain.GetAssemblies())
                {
                    ResourceDesignerAttribute attr;
                    try { attr = asm.GetCustomAttribute<ResourceDesignerAttribute>(); }
                    catch { continue; }
                    if (attr == null || !attr.IsApplication)
                        continue;
                    _appAssembly = asm;
                    var resourceType = asm.GetType(attr.FullName);
                    foreach (var nested in resourceType?.GetNestedTypes() ?? Type.EmptyTypes)
                    {
                        string aaptType = XamarinToAapt.TryGetValue(nested.Name, out var t) ? t : nested.Name.ToLowerInvariant();
                        foreach (var field in nested.GetFields(BindingFlags.Public | BindingFlags.Static))
                        {
                            if (field.FieldType != typeof(int))
                                continue;
                            int id = (int)field.GetValue(null);
                            if (!idToName.ContainsKey(id))
                                idToName[id] = Tuple.Create(aaptType, field.Name);
                            nameToId[aaptType + "/" + field.Name] = id;
                            nameToIdAnyCase[aaptType + "/" + field.Name] = id;
                        }
                    }
                }
                _nameToId = nameToId;
                _nameToIdAnyCase = nameToIdAnyCase;
                _idToName = idToName;
            }
        }

        public static Assembly AppAssembly { get { Load(); return _appAssembly; } }

        /// <summary>The (aapt type, name) of a resource id, e.g. ("layout", "activity_main").</summary>
        public static Tuple<string, string> GetName(int id)
        {
            Load();
            if (_idToName.TryGetValue(id, out var name))
                return name;
            if (Android.Resource.Names.TryGetValue(id, out var fw))
                return fw;
            throw new Android.Content.Res.Resources.NotFoundException("Resource ID #0x" + id.ToString("x"));
        }

        /// <summary>Id of a reference such as "@+id/toolbar", "@string/x" or "@android:id/home"; 0 when unknown.</summary>
        public static int GetIdentifier(string reference)
        {
            Load();
            if (string.IsNullOrEmpty(reference))
                return 0;
            string r = reference.TrimStart('@', '?').Replace("+", "");
            if (r.StartsWith("android:", StringComparison.Ordinal))
            {
                string fw = r.Substring("android:".Length);
                foreach (var kv in Android.Resource.Names)
                    if (string.Equals(kv.Value.Item1 + "/" + kv.Value.Item2, fw, StringComparison.OrdinalIgnoreCase))
                        return kv.Key;
                return 0;
            }
            return _nameToId.TryGetValue(r, out var id) || _nameToIdAnyCase.TryGetValue(r, out id) ? id : 0;
        }

        /// <summary>The XML of a file resource (layout, menu, xml, anim ...), read from the app assembly.</summary>
        public static XDocument OpenXml(int id)
        {
            var name = GetName(id);
            var asm = AppAssembly;
            string logical = asm.GetManifestResourceNames().FirstOrDefault(n =>
                n.Replace('\\', '/').Equals("Resources/" + name.Item1 + "/" + name.Item2 + ".xml", StringComparison.OrdinalIgnoreCase));
            if (logical == null)
                throw new Android.Content.Res.Resources.NotFoundException("No " + name.Item1 + " file for " + name.Item2);
            using (var s = asm.GetManifestResourceStream(logical))
                return XDocument.Load(s);
        }

        /// <summary>The element of a value resource (string, color, dimen, array ...) from Resources/values/*.xml.</summary>
        public static XElement GetValue(int id)
        {
            var name = GetName(id);
            lock (_lock)
            {
                if (_values == null)
                {
                    _values = new Dictionary<string, XElement>(StringComparer.OrdinalIgnoreCase);
                    var asm = AppAssembly;
                    foreach (var res in asm?.GetManifestResourceNames() ?? new string[0])
                    {
                        if (!res.Replace('\\', '/').StartsWith("Resources/values/", StringComparison.OrdinalIgnoreCase))
                            continue;
                        using (var s = asm.GetManifestResourceStream(res))
                        {
                            foreach (var e in XDocument.Load(s).Root.Elements())
                            {
                                string type = e.Name.LocalName;
                                if (type == "string-array" || type == "integer-array")
                                    type = "array";
                                else if (type == "item" && e.Attribute("type") != null)
                                    type = e.Attribute("type").Value;
                                _values[type + "/" + (string)e.Attribute("name")] = e;
                            }
                        }
                    }
                }
            }
            if (_values.TryGetValue(name.Item1 + "/" + name.Item2, out var el))
                return el;
            throw new Android.Content.Res.Resources.NotFoundException(name.Item1 + "/" + name.Item2);
        }

        /// <summary>Resolves "@string/x" style references in an attribute value to their text.</summary>
        public static string ResolveText(string value)
        {
            if (value != null && value.StartsWith("@string/", StringComparison.Ordinal))
                return Unescape(GetValue(GetIdentifier(value)).Value);
            return value == null ? null : Unescape(value);
        }

        static string Unescape(string s) => s.Replace("\\'", "'").Replace("\\\"", "\"").Replace("\\n", "\n");
    }
}

namespace Android
{
    /// <summary>Framework resource ids (android.R) the app names; values as in the Android platform.</summary>
    public sealed partial class Resource
    {
        internal static readonly Dictionary<int, Tuple<string, string>> Names = new Dictionary<int, Tuple<string, string>>
        {
            { Id.Home, Tuple.Create("id", "home") },
            { Id.Content, Tuple.Create("id", "content") },
            { Id.Text1, Tuple.Create("id", "text1") },
            { Layout.SimpleSpinnerItem, Tuple.Create("layout", "simple_spinner_item") },
            { Layout.SimpleSpinnerDropDownItem, Tuple.Create("layout", "simple_spinner_dropdown_item") },
            { Layout.SimpleListItem1, Tuple.Create("layout", "simple_list_item_1") },
        };

        public sealed class Attribute
        {
            public const int ActionBarSize = 16843499;
            public const int ListDivider = 16843284;
            public const int SelectableItemBackground = 16843534;
        }

        public sealed class Id
        {
            public const int Home = 16908332;
            public const int Content = 16908290;
            public const int Text1 = 16908308;
        }

        public sealed class Layout
        {
            public const int SimpleSpinnerItem = 17367048;
            public const int SimpleSpinnerDropDownItem = 17367049;
            public const int SimpleListItem1 = 17367043;
        }
    }
}
