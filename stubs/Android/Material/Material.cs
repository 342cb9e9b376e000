// Stand-in for Google.Android.Material (Material Components): text fields, floating action
// button, tabs and the navigation drawer's view. They keep what is set on them; the host selects
// tabs and menu items, which raises their events.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Android.App;
using Android.Content;
using Android.Content.Res;
using Android.Graphics.Drawables;
using Android.Util;
using Android.Views;
using Android.Widget;

namespace Google.Android.Material.TextField
{
    public class TextInputLayout : LinearLayout
    {
        public TextInputLayout(Context context) : base(context) { }
        public TextInputLayout(Context context, IAttributeSet attrs) : base(context, attrs) { Hint = (attrs as XmlAttributeSet)?.Text("hint"); }
        public string Hint { get; set; }
        public string Error { get; set; }
        public bool ErrorEnabled { get; set; }
        public string HelperText { get; set; }
        public bool HintEnabled { get; set; } = true;
        public bool PasswordVisibilityToggleEnabled { get; set; }
        public int EndIconMode { get; set; }
        public ColorStateList BoxStrokeColorStateList { get; set; }
        public ColorStateList DefaultHintTextColor { get; set; }
        public ColorStateList HintTextColor { get; set; }
        public int BoxStrokeColor { get; set; }
        public EditText EditText => FindEditText(this);
        static EditText FindEditText(ViewGroup g)
        {
            for (int i = 0; i < g.ChildCount; i++)
            {
                var c = g.GetChildAt(i);
                if (c is EditText e) return e;
                if (c is ViewGroup cg && FindEditText(cg) is EditText found) return found;
            }
            return null;
        }
    }

    public class TextInputEditText : EditText
    {
        public TextInputEditText(Context context) : base(context) { }
        public TextInputEditText(Context context, IAttributeSet attrs) : base(context, attrs) { }
    }
}

namespace Google.Android.Material.FloatingActionButton
{
    public class FloatingActionButton : ImageButton
    {
        public FloatingActionButton(Context context) : base(context) { }
        public FloatingActionButton(Context context, IAttributeSet attrs) : base(context, attrs) { }
        public void Show() => Visibility = ViewStates.Visible;
        public void Hide() => Visibility = ViewStates.Gone;
        public bool IsOrWillBeShown => Visibility == ViewStates.Visible;
        public int Size { get; set; }
        public float CompatElevation { get; set; }
    }
}

namespace Google.Android.Material.Tabs
{
    public class TabLayout : HorizontalScrollView
    {
        readonly List<Tab> _tabs = new List<Tab>();
        AndroidX.ViewPager.Widget.ViewPager _pager;
        public TabLayout(Context context) : base(context) { }
        public TabLayout(Context context, IAttributeSet attrs) : base(context, attrs) { }
        public int TabCount => _tabs.Count;
        public int SelectedTabPosition => _tabs.FindIndex(t => t.IsSelected);
        public Tab GetTabAt(int index) => index >= 0 && index < _tabs.Count ? _tabs[index] : null;
        public Tab NewTab() => new Tab(this);
        public void AddTab(Tab tab) { tab.Position = _tabs.Count; _tabs.Add(tab); if (_tabs.Count == 1) tab.Select(); }
        public void RemoveAllTabs() => _tabs.Clear();
        /// <summary>
        /// Ignores the color here, unlike Material, which draws the selected tab's indicator in it.
        /// </summary>
        public void SetSelectedTabIndicatorColor(int color) { }
        /// <summary>
        /// Ignores both colors here, whereas Material draws tab titles in the normal color and the
        /// selected tab's title in the other.
        /// </summary>
        public void SetTabTextColors(int normalColor, int selectedColor) { }
        public int TabMode { get; set; }
        public int TabGravity { get; set; }

        public void SetupWithViewPager(AndroidX.ViewPager.Widget.ViewPager viewPager) => SetupWithViewPager(viewPager, true);
        /// <summary>
        /// autoRefresh is ignored here: the tabs are made once from the adapter and are not remade
        /// when its pages change, as Material does when it is true. Each call also adds one more
        /// PageSelected handler, where Material removes its listener from the previous pager.
        /// </summary>
        public void SetupWithViewPager(AndroidX.ViewPager.Widget.ViewPager viewPager, bool autoRefresh)
        {
            _pager = viewPager;
            RemoveAllTabs();
            var adapter = viewPager?.Adapter;
            if (adapter == null) return;
            for (int i = 0; i < adapter.Count; i++) AddTab(NewTab().SetText(adapter.GetPageTitle(i)));
            GetTabAt(viewPager.CurrentItem)?.Select();
            viewPager.PageSelected += (s, e) => GetTabAt(e.Position)?.Select();
        }

        internal void Selected(Tab tab)
        {
            var old = _tabs.FirstOrDefault(t => t.IsSelected && t != tab);
            if (old != null) { old.IsSelected = false; TabUnselected?.Invoke(this, new TabUnselectedEventArgs(old)); }
            if (tab.IsSelected) { TabReselected?.Invoke(this, new TabReselectedEventArgs(tab)); return; }
            tab.IsSelected = true;
            TabSelected?.Invoke(this, new TabSelectedEventArgs(tab));
            if (_pager != null && _pager.CurrentItem != tab.Position) _pager.SetCurrentItem(tab.Position, true);
        }

        public event EventHandler<TabSelectedEventArgs> TabSelected;
        public event EventHandler<TabUnselectedEventArgs> TabUnselected;
        public event EventHandler<TabReselectedEventArgs> TabReselected;

        public class Tab : Java.Lang.Object
        {
            readonly TabLayout _parent;
            internal Tab(TabLayout parent) { _parent = parent; }
            public string Text { get; private set; }
            public int Position { get; internal set; }
            public bool IsSelected { get; internal set; }
            public View CustomView { get; set; }
            public Java.Lang.Object Tag { get; set; }
            public Tab SetText(string text) { Text = text; return this; }
            /// <summary>
            /// Ignores the id and keeps no icon, unlike Material, which shows the icon on the tab.
            /// </summary>
            public Tab SetIcon(int resId) => this;
            public Tab SetCustomView(View view) { CustomView = view; return this; }
            /// <summary>Host: a tap on the tab.</summary>
            public void Select() => _parent.Selected(this);
        }

        public class TabSelectedEventArgs : EventArgs { public TabSelectedEventArgs(Tab tab) { Tab = tab; } public Tab Tab { get; } }
        public class TabUnselectedEventArgs : EventArgs { public TabUnselectedEventArgs(Tab tab) { Tab = tab; } public Tab Tab { get; } }
        public class TabReselectedEventArgs : EventArgs { public TabReselectedEventArgs(Tab tab) { Tab = tab; } public Tab Tab { get; } }
    }
}

namespace Google.Android.Material.Navigation
{
    // The drawer's view: its menu comes from the app:menu file under the resources folder.
    public class NavigationView : FrameLayout
    {
        readonly List<View> _headers = new List<View>();
        public NavigationView(Context context) : base(context) { }
        public NavigationView(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            if (attrs is XmlAttributeSet a && a.Get("menu") is string menu) LoadMenu(menu);
            if (attrs is XmlAttributeSet h && h.Get("headerLayout") is string header)
                AddHeaderView(LayoutInflater.From(context).Inflate(Resources.ReferenceId(header), this, false));
        }

        void LoadMenu(string reference)
        {
            var name = reference.Substring(reference.IndexOf('/') + 1);
            var path = Path.Combine(HostEnvironment.ResourceDirectory, "menu", name + ".xml");
            if (!File.Exists(path)) return;
            // Items inside a submenu or group are all added flat to this one menu, unlike
            // Android's menu inflater, which puts a submenu's items in a SubMenu of their own.
            foreach (var item in XDocument.Load(path).Descendants().Where(e => e.Name.LocalName == "item"))
            {
                var set = new XmlAttributeSet(item, Context);
                Menu.Add(set.IdValue, set.Text("title"));
            }
        }

        public new Menu Menu { get; } = new Menu();
        public ColorStateList ItemIconTintList { get; set; }
        public ColorStateList ItemTextColor { get; set; }
        public Drawable ItemBackground { get; set; }
        public int CheckedItemId { get; private set; }
        public int HeaderCount => _headers.Count;
        /// <summary>
        /// An index out of range throws here, where Material's NavigationView gives null.
        /// </summary>
        public View GetHeaderView(int index) => _headers[index];
        public void AddHeaderView(View view) { _headers.Add(view); AddView(view); }
        public View InflateHeaderView(int res) { var v = LayoutInflater.From(Context).Inflate(res, this, false); AddHeaderView(v); return v; }
        public void SetItemBackgroundResource(int resId) => ItemBackground = Resources.GetDrawable(resId);
        public void SetCheckedItem(int id) { CheckedItemId = id; foreach (var i in Menu.Items) i.SetChecked(i.ItemId == id); }
        public void SetNavigationItemSelectedListener(IOnNavigationItemSelectedListener listener) => _listener = listener;
        IOnNavigationItemSelectedListener _listener;
        public event EventHandler<NavigationItemSelectedEventArgs> NavigationItemSelected;

        /// <summary>Host: a tap on the menu item with the id.</summary>
        public bool PerformItemSelected(int id)
        {
            var item = Menu.FindItem(id) ?? throw new ArgumentException("No menu item 0x" + id.ToString("x"));
            var args = new NavigationItemSelectedEventArgs(true, item);
            NavigationItemSelected?.Invoke(this, args);
            var handled = args.Handled && NavigationItemSelected != null;
            if (_listener != null) handled |= _listener.OnNavigationItemSelected(item);
            return handled;
        }

        public interface IOnNavigationItemSelectedListener : global::Android.Runtime.IJavaObject { bool OnNavigationItemSelected(IMenuItem menuItem); }

        public class NavigationItemSelectedEventArgs : EventArgs
        {
            public NavigationItemSelectedEventArgs(bool handled, IMenuItem menuItem) { Handled = handled; MenuItem = menuItem; }
            public bool Handled { get; set; }
            public IMenuItem MenuItem { get; }
        }
    }
}
