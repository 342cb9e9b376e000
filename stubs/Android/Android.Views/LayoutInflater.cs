// Stand-in for Android.Views.LayoutInflater (Mono.Android): builds a view tree from the app's
// layout XML files (HostEnvironment.ResourceDirectory/layout/<name>.xml). A bare tag names an
// android.widget / android.view / android.webkit class; a dotted tag names a loaded type by its
// full name (ignoring case, "com." dropped) or by its [Register] Java name. Views are built with
// their (Context, IAttributeSet) constructor.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;
using Android.App;
using Android.Content;
using Android.Runtime;
using Android.Util;
using Android.Widget;

namespace Android.Views
{
    public class LayoutInflater : Java.Lang.Object
    {
        static readonly XNamespace AndroidNs = "http://schemas.android.com/apk/res/android";
        static readonly Dictionary<string, Type> _types = new Dictionary<string, Type>(StringComparer.OrdinalIgnoreCase);

        protected LayoutInflater(Context context) { Context = context; }
        public Context Context { get; }

        public static LayoutInflater From(Context context) => new LayoutInflater(context);

        public View Inflate(int resource, ViewGroup root) => Inflate(resource, root, root != null);

        public View Inflate(int resource, ViewGroup root, bool attachToRoot)
        {
            var res = Context.Resources;
            var (type, name) = res.NameOf(resource);
            if (type == "android:layout") return Attach(FrameworkLayouts.Create(Context, name), root, attachToRoot);
            var path = Path.Combine(HostEnvironment.ResourceDirectory, "layout", name + ".xml");
            if (!File.Exists(path)) throw new InflateException("Layout file not found: " + path);
            var element = XDocument.Load(path).Root;
            if (element.Name.LocalName == "merge")
            {
                if (root == null) throw new InflateException("<merge /> needs a root to attach to");
                InflateChildren(element, root);
                return root;
            }
            var view = Build(element, root);
            return Attach(view, root, attachToRoot);
        }

        static View Attach(View view, ViewGroup root, bool attachToRoot)
        {
            if (root == null || !attachToRoot) return view;
            root.AddView(view);
            return root;
        }

        View Build(XElement element, ViewGroup parent)
        {
            var tag = element.Name.LocalName;
            if (tag == "include")
            {
                var layout = (string)element.Attribute("layout");
                var id = Context.Resources.ReferenceId(layout);
                var included = Inflate(id, parent, false);
                var attrs = new XmlAttributeSet(element, Context);
                if (attrs.IdValue != View.NoId) included.Id = attrs.IdValue;
                var vis = attrs.Get("visibility");
                if (vis != null) included.Visibility = vis == "gone" ? ViewStates.Gone : vis == "invisible" ? ViewStates.Invisible : ViewStates.Visible;
                return included;
            }
            if (tag == "view") tag = (string)element.Attribute("class");
            var viewType = Resolve(tag) ?? throw new InflateException("Binary XML: Error inflating class " + tag);
            var set = new XmlAttributeSet(element, Context);
            View view;
            var ctor = viewType.GetConstructor(new[] { typeof(Context), typeof(IAttributeSet) });
            if (ctor != null) view = (View)Invoke(ctor, Context, set);
            else view = (View)Invoke(viewType.GetConstructor(new[] { typeof(Context) }) ?? throw new InflateException("No view constructor: " + tag), Context);
            view.LayoutParameters = LayoutParamsFor(parent, set);
            if (view is ViewGroup group) InflateChildren(element, group);
            view.FinishInflate();
            return view;
        }

        static object Invoke(ConstructorInfo ctor, params object[] args)
        {
            try { return ctor.Invoke(args); }
            catch (TargetInvocationException e) { System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(e.InnerException).Throw(); throw; }
        }

        void InflateChildren(XElement element, ViewGroup group)
        {
            foreach (var child in element.Elements())
            {
                if (child.Name.LocalName == "requestFocus") continue;
                group.AddView(Build(child, group));
            }
        }

        static ViewGroup.LayoutParams LayoutParamsFor(ViewGroup parent, XmlAttributeSet set)
        {
            int Size(string name)
            {
                var v = set.Get(name);
                return v == null || v == "wrap_content" ? ViewGroup.LayoutParams.WrapContent
                    : v == "match_parent" || v == "fill_parent" ? ViewGroup.LayoutParams.MatchParent
                    : (int)Content.Res.Resources.ParseDimension(set.Text(name), Content.Res.Resources.Instance.DisplayMetrics);
            }
            int w = Size("layout_width"), h = Size("layout_height");
            if (parent is LinearLayout) return new LinearLayout.LayoutParams(w, h) { Weight = float.TryParse(set.Get("layout_weight"), System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out var wt) ? wt : 0 };
            if (parent is RelativeLayout) return new RelativeLayout.LayoutParams(w, h);
            if (parent is FrameLayout) return new FrameLayout.LayoutParams(w, h);
            return new ViewGroup.MarginLayoutParams(w, h);
        }

        internal static Type Resolve(string tag)
        {
            lock (_types)
            {
                if (_types.TryGetValue(tag, out var cached)) return cached;
                Type found = null;
                var stub = typeof(View).Assembly;
                if (!tag.Contains('.'))
                {
                    foreach (var ns in new[] { "Android.Widget.", "Android.Views.", "Android.Webkit." })
                        found ??= stub.GetType(ns + tag, false, true);
                    found ??= FindLoaded(t => t.Name == tag);
                }
                else
                {
                    var name = tag.StartsWith("com.", StringComparison.OrdinalIgnoreCase) ? tag.Substring(4) : tag;
                    var java = tag.Replace('.', '/');
                    found = FindLoaded(t => string.Equals(t.FullName, tag, StringComparison.OrdinalIgnoreCase) || string.Equals(t.FullName, name, StringComparison.OrdinalIgnoreCase) ||
                        string.Equals(t.GetCustomAttribute<RegisterAttribute>(false)?.Name, java, StringComparison.OrdinalIgnoreCase));
                }
                return _types[tag] = found;
            }
        }

        // A view type of any loaded assembly (a bare tag that is no framework class names a library view).
        static Type FindLoaded(Func<Type, bool> match)
        {
            foreach (var asm in AppDomain.CurrentDomain.GetAssemblies())
            {
                Type[] types;
                try { types = asm.GetTypes(); } catch (ReflectionTypeLoadException e) { types = e.Types.Where(t => t != null).ToArray(); }
                var found = types.FirstOrDefault(t => typeof(View).IsAssignableFrom(t) && !t.IsAbstract && match(t));
                if (found != null) return found;
            }
            return null;
        }
    }

    public class InflateException : Exception
    {
        public InflateException(string message) : base(message) { }
    }

    // The framework's own layouts that the app names (android.R.layout.*).
    static class FrameworkLayouts
    {
        public static View Create(Context context, string name)
        {
            var text = name == "simple_list_item_2" || name == "SimpleListItem2"
                ? new TwoLineListItem(context) : (View)new TextView(context) { Id = Android.Resource.Id.Text1 };
            if (text is TwoLineListItem two)
            {
                two.AddView(new TextView(context) { Id = Android.Resource.Id.Text1 });
                two.AddView(new TextView(context) { Id = Android.Resource.Id.Text2 });
            }
            text.LayoutParameters = new ViewGroup.LayoutParams(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.WrapContent);
            return text;
        }
    }
}

namespace Android.Util
{
    public interface IAttributeSet : IJavaObject
    {
        int AttributeCount { get; }
        string GetAttributeName(int index);
        string GetAttributeValue(int index);
        string GetAttributeValue(string namespaceUri, string name);
        int GetAttributeResourceValue(string namespaceUri, string attribute, int defaultValue);
        bool GetAttributeBooleanValue(string namespaceUri, string attribute, bool defaultValue);
        int GetAttributeIntValue(string namespaceUri, string attribute, int defaultValue);
    }

    // The attributes of one element of a layout file.
    public sealed class XmlAttributeSet : Java.Lang.Object, IAttributeSet
    {
        readonly List<XAttribute> _attributes;
        readonly Context _context;

        public XmlAttributeSet(XElement element, Context context)
        {
            _attributes = element.Attributes().Where(a => !a.IsNamespaceDeclaration).ToList();
            _context = context;
            var id = Get("id");
            IdValue = id == null ? Android.Views.View.NoId : IdOf(id);
        }

        int IdOf(string reference)
        {
            var res = Content.Res.Resources.Instance;
            var r = reference.Replace("@+", "@");
            var id = res.ReferenceId(r);
            return id != 0 ? id : throw new Android.Views.InflateException("Unknown id " + reference + " (not in the Resource class)");
        }

        public int IdValue { get; }

        /// <summary>The raw value of an attribute by its local name (any namespace).</summary>
        public string Get(string localName) => _attributes.FirstOrDefault(a => a.Name.LocalName == localName)?.Value;

        /// <summary>The value with a resource reference (@string/x, ...) resolved.</summary>
        public string Text(string localName)
        {
            var v = Get(localName);
            return v == null ? null : Content.Res.Resources.Instance.Resolve(v);
        }

        public int AttributeCount => _attributes.Count;
        public string GetAttributeName(int index) => _attributes[index].Name.LocalName;
        public string GetAttributeValue(int index) => _attributes[index].Value;
        public string GetAttributeValue(string namespaceUri, string name)
            => _attributes.FirstOrDefault(a => a.Name.LocalName == name && (namespaceUri == null || a.Name.NamespaceName == namespaceUri))?.Value;
        public int GetAttributeResourceValue(string namespaceUri, string attribute, int defaultValue)
        {
            var v = GetAttributeValue(namespaceUri, attribute);
            return v == null ? defaultValue : Content.Res.Resources.Instance.ReferenceId(v);
        }
        public bool GetAttributeBooleanValue(string namespaceUri, string attribute, bool defaultValue)
            => bool.TryParse(GetAttributeValue(namespaceUri, attribute), out var b) ? b : defaultValue;
        public int GetAttributeIntValue(string namespaceUri, string attribute, int defaultValue)
            => int.TryParse(GetAttributeValue(namespaceUri, attribute), out var i) ? i : defaultValue;
    }
}
