// Stand-in for Android.Widget (Mono.Android): the layouts (LinearLayout, RelativeLayout,
// FrameLayout, scroll views, GridLayout) with their layout parameters, and the adapter views
// (ListView, GridView, Spinner) that ask their adapter for the items' views so the items stand in
// the tree.
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Content;
using Android.Database;
using Android.Runtime;
using Android.Util;
using Android.Views;

namespace Android.Widget
{
    public class FrameLayout : ViewGroup
    {
        public FrameLayout(Context context) : base(context) { }
        public FrameLayout(Context context, IAttributeSet attrs) : base(context, attrs) { }
        public FrameLayout(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs) { }
        protected FrameLayout(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }
        public Android.Graphics.Drawables.Drawable Foreground { get; set; }
        /// <summary>
        /// Gives wrap-content both ways, where Android's FrameLayout gives a child added without
        /// parameters match-parent both ways.
        /// </summary>
        protected override ViewGroup.LayoutParams GenerateDefaultLayoutParams() => new LayoutParams(ViewGroup.LayoutParams.WrapContent, ViewGroup.LayoutParams.WrapContent);
        protected override ViewGroup.LayoutParams GenerateLayoutParams(ViewGroup.LayoutParams p) => p as LayoutParams ?? new LayoutParams(p);

        public new class LayoutParams : MarginLayoutParams
        {
            public LayoutParams(int width, int height) : base(width, height) { }
            public LayoutParams(int width, int height, GravityFlags gravity) : base(width, height) { Gravity = gravity; }
            /// <summary>
            /// Copies only what the base copies, so a FrameLayout.LayoutParams source loses its
            /// Gravity here, which Android's own copy constructor keeps.
            /// </summary>
            public LayoutParams(ViewGroup.LayoutParams source) : base(source) { }
            public GravityFlags Gravity { get; set; }
        }
    }

    public class LinearLayout : ViewGroup
    {
        public LinearLayout(Context context) : base(context) { }
        public LinearLayout(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            // Reads only the orientation attribute; Android's LinearLayout also reads gravity,
            // weightSum, baselineAligned and the divider attributes from XML.
            if (attrs is XmlAttributeSet a && a.Get("orientation") == "vertical") Orientation = Orientation.Vertical;
        }
        public LinearLayout(Context context, IAttributeSet attrs, int defStyleAttr) : this(context, attrs) { }
        protected LinearLayout(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }
        public Orientation Orientation { get; set; }
        public float WeightSum { get; set; }
        public GravityFlags Gravity { get; set; }
        public void SetGravity(GravityFlags gravity) => Gravity = gravity;
        /// <summary>
        /// Both setters replace the whole Gravity, where Android's SetHorizontalGravity and
        /// SetVerticalGravity change only their own axis and keep the other.
        /// </summary>
        public void SetHorizontalGravity(GravityFlags gravity) => Gravity = gravity;
        public void SetVerticalGravity(GravityFlags gravity) => Gravity = gravity;
        public ShowDividers ShowDividers { get; set; }
        public Android.Graphics.Drawables.Drawable DividerDrawable { get; set; }
        public bool BaselineAligned { get; set; }
        /// <summary>
        /// Always wrap-content, where Android gives the children of a vertical LinearLayout
        /// match-parent width by default.
        /// </summary>
        protected override ViewGroup.LayoutParams GenerateDefaultLayoutParams() => new LayoutParams(ViewGroup.LayoutParams.WrapContent, ViewGroup.LayoutParams.WrapContent);
        protected override ViewGroup.LayoutParams GenerateLayoutParams(ViewGroup.LayoutParams p) => p as LayoutParams ?? new LayoutParams(p);

        public new class LayoutParams : MarginLayoutParams
        {
            public LayoutParams(int width, int height) : base(width, height) { }
            public LayoutParams(int width, int height, float weight) : base(width, height) { Weight = weight; }
            public LayoutParams(ViewGroup.LayoutParams source) : base(source) { if (source is LayoutParams l) { Weight = l.Weight; Gravity = l.Gravity; } }
            public float Weight { get; set; }
            public GravityFlags Gravity { get; set; }
        }
    }

    [Flags]
    public enum ShowDividers { None = 0, Beginning = 1, Middle = 2, End = 4 }

    public enum LayoutRules
    {
        LeftOf = 0, RightOf = 1, Above = 2, Below = 3, AlignBaseline = 4, AlignLeft = 5, AlignTop = 6, AlignRight = 7,
        AlignBottom = 8, AlignParentLeft = 9, AlignParentTop = 10, AlignParentRight = 11, AlignParentBottom = 12,
        CenterInParent = 13, CenterHorizontal = 14, CenterVertical = 15, StartOf = 16, EndOf = 17, AlignStart = 18,
        AlignEnd = 19, AlignParentStart = 20, AlignParentEnd = 21,
    }

    public class RelativeLayout : ViewGroup
    {
        public const int True = -1;
        public RelativeLayout(Context context) : base(context) { }
        public RelativeLayout(Context context, IAttributeSet attrs) : base(context, attrs) { }
        public RelativeLayout(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs) { }
        protected RelativeLayout(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }
        public GravityFlags Gravity { get; set; }
        public void SetGravity(GravityFlags gravity) => Gravity = gravity;
        // A child added without layout parameters gets this layout's own, which the app casts to.
        protected override ViewGroup.LayoutParams GenerateDefaultLayoutParams() => new LayoutParams(ViewGroup.LayoutParams.WrapContent, ViewGroup.LayoutParams.WrapContent);
        protected override ViewGroup.LayoutParams GenerateLayoutParams(ViewGroup.LayoutParams p) => p as LayoutParams ?? new LayoutParams(p);

        public new class LayoutParams : MarginLayoutParams
        {
            readonly Dictionary<LayoutRules, int> _rules = new Dictionary<LayoutRules, int>();
            public LayoutParams(int width, int height) : base(width, height) { }
            public LayoutParams(ViewGroup.LayoutParams source) : base(source) { }
            public void AddRule(LayoutRules verb) => _rules[verb] = True;
            public void AddRule(LayoutRules verb, int subject) => _rules[verb] = subject;
            public void RemoveRule(LayoutRules verb) => _rules.Remove(verb);
            public int[] GetRules() { var r = new int[22]; foreach (var kv in _rules) r[(int)kv.Key] = kv.Value; return r; }
            public bool AlignWithParent { get; set; }
        }
    }

    public class ScrollView : FrameLayout
    {
        public ScrollView(Context context) : base(context) { }
        public ScrollView(Context context, IAttributeSet attrs) : base(context, attrs) { }
        public ScrollView(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs) { }
        public bool FillViewport { get; set; }
        public bool SmoothScrollingEnabled { get; set; } = true;
        /// <summary>
        /// Jumps at once through ScrollTo, where Android animates; FullScroll below never scrolls
        /// and always returns true, where Android moves to the edge in that direction.
        /// </summary>
        public void SmoothScrollTo(int x, int y) => ScrollTo(x, y);
        public void SmoothScrollBy(int dx, int dy) => ScrollBy(dx, dy);
        public bool FullScroll(FocusSearchDirection direction) => true;
    }

    public class HorizontalScrollView : FrameLayout
    {
        public HorizontalScrollView(Context context) : base(context) { }
        public HorizontalScrollView(Context context, IAttributeSet attrs) : base(context, attrs) { }
        public void SmoothScrollTo(int x, int y) => ScrollTo(x, y);
        public bool FullScroll(FocusSearchDirection direction) => true;
    }

    public class TwoLineListItem : RelativeLayout
    {
        public TwoLineListItem(Context context) : base(context) { }
        public TwoLineListItem(Context context, IAttributeSet attrs) : base(context, attrs) { }
    }

    public class GridLayout : ViewGroup
    {
        public const int Undefined = int.MinValue;
        public GridLayout(Context context) : base(context) { }
        /// <summary>
        /// Reads only columnCount and rowCount; Android's GridLayout also reads orientation,
        /// useDefaultMargins and other attributes.
        /// </summary>
        public GridLayout(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            if (attrs is XmlAttributeSet a)
            {
                if (int.TryParse(a.Get("columnCount"), out var c)) ColumnCount = c;
                if (int.TryParse(a.Get("rowCount"), out var r)) RowCount = r;
            }
        }
        public int ColumnCount { get; set; }
        public int RowCount { get; set; }
        public GridOrientation Orientation { get; set; }
        public bool UseDefaultMargins { get; set; }
        public static Spec InvokeSpec(int start) => new Spec(start, 1, 0);
        public static Spec InvokeSpec(int start, float weight) => new Spec(start, 1, weight);
        public static Spec InvokeSpec(int start, int size) => new Spec(start, size, 0);
        public static Spec InvokeSpec(int start, int size, float weight) => new Spec(start, size, weight);
        /// <summary>
        /// The overloads that take an Alignment drop it, and Alignment has no behaviour here, where
        /// Android's Spec keeps it to place the child in its cell.
        /// </summary>
        public static Spec InvokeSpec(int start, Alignment alignment) => new Spec(start, 1, 0);
        public static Spec InvokeSpec(int start, int size, Alignment alignment) => new Spec(start, size, 0);
        public static Spec InvokeSpec(int start, Alignment alignment, float weight) => new Spec(start, 1, weight);
        public static readonly Alignment Fill = new Alignment(), Center = new Alignment(), Start = new Alignment(), End = new Alignment(),
            Top = new Alignment(), Bottom = new Alignment(), Left = new Alignment(), Right = new Alignment();

        public class Spec : Java.Lang.Object
        {
            internal Spec(int start, int size, float weight) { Start = start; Size = size; Weight = weight; }
            public int Start { get; }
            public int Size { get; }
            public float Weight { get; }
        }

        public class Alignment : Java.Lang.Object { }

        public new class LayoutParams : MarginLayoutParams
        {
            /// <summary>
            /// RowSpec and ColumnSpec stay null here, in the copy constructor too, where Android
            /// fills them with undefined specs; SetGravity below does nothing, where Android sets
            /// the specs' alignments.
            /// </summary>
            public LayoutParams() : base(WrapContent, WrapContent) { }
            public LayoutParams(Spec rowSpec, Spec columnSpec) : base(WrapContent, WrapContent) { RowSpec = rowSpec; ColumnSpec = columnSpec; }
            public LayoutParams(ViewGroup.LayoutParams source) : base(source) { }
            public Spec RowSpec { get; set; }
            public Spec ColumnSpec { get; set; }
            public void SetGravity(GravityFlags gravity) { }
        }
    }

    public enum GridOrientation { Horizontal = 0, Vertical = 1 }

    public interface IAdapter : IJavaObject
    {
        int Count { get; }
        Java.Lang.Object GetItem(int position);
        long GetItemId(int position);
        View GetView(int position, View convertView, ViewGroup parent);
        int GetItemViewType(int position);
        int ViewTypeCount { get; }
        bool HasStableIds { get; }
        bool IsEmpty { get; }
        void RegisterDataSetObserver(DataSetObserver observer);
        void UnregisterDataSetObserver(DataSetObserver observer);
    }

    public interface IListAdapter : IAdapter
    {
        bool AreAllItemsEnabled();
        bool IsEnabled(int position);
    }

    public interface ISpinnerAdapter : IAdapter
    {
        View GetDropDownView(int position, View convertView, ViewGroup parent);
    }

    public abstract class BaseAdapter : Java.Lang.Object, IListAdapter, ISpinnerAdapter
    {
        readonly List<DataSetObserver> _observers = new List<DataSetObserver>();
        protected BaseAdapter() { }
        public abstract int Count { get; }
        public abstract Java.Lang.Object GetItem(int position);
        public abstract long GetItemId(int position);
        public abstract View GetView(int position, View convertView, ViewGroup parent);
        public virtual View GetDropDownView(int position, View convertView, ViewGroup parent) => GetView(position, convertView, parent);
        public virtual int GetItemViewType(int position) => 0;
        public virtual int ViewTypeCount => 1;
        public virtual bool HasStableIds => false;
        public virtual bool IsEmpty => Count == 0;
        public virtual bool AreAllItemsEnabled() => true;
        public virtual bool IsEnabled(int position) => true;
        public void RegisterDataSetObserver(DataSetObserver observer) => _observers.Add(observer);
        public void UnregisterDataSetObserver(DataSetObserver observer) => _observers.Remove(observer);
        public virtual void NotifyDataSetChanged() { foreach (var o in _observers.ToArray()) o.OnChanged(); }
        public virtual void NotifyDataSetInvalidated() { foreach (var o in _observers.ToArray()) o.OnInvalidated(); }
    }

    public abstract class BaseAdapter<T> : BaseAdapter
    {
        public abstract T this[int position] { get; }
        public override Java.Lang.Object GetItem(int position) => this[position] as Java.Lang.Object ?? Wrap(this[position]);
        static Java.Lang.Object Wrap(T value) => value is string s ? (Java.Lang.Object)s : null;
    }

    public class ArrayAdapter : ArrayAdapter<object>
    {
        public ArrayAdapter(Context context, int resource) : base(context, resource) { }
        public ArrayAdapter(Context context, int resource, System.Collections.IList objects) : base(context, resource, objects.Cast<object>().ToList()) { }
    }

    public class ArrayAdapter<T> : BaseAdapter<T>
    {
        readonly List<T> _items;
        readonly int _resource, _textViewId;
        int _dropDownResource;

        public ArrayAdapter(Context context, int resource) : this(context, resource, 0, new List<T>()) { }
        public ArrayAdapter(Context context, int resource, int textViewResourceId) : this(context, resource, textViewResourceId, new List<T>()) { }
        /// <summary>
        /// The array is copied into a growable list, so Add, Remove and Clear work here, where
        /// Android wraps the array in a fixed-size list and those calls throw
        /// UnsupportedOperationException.
        /// </summary>
        public ArrayAdapter(Context context, int resource, T[] objects) : this(context, resource, 0, objects.ToList()) { }
        public ArrayAdapter(Context context, int resource, IList<T> objects) : this(context, resource, 0, objects) { }
        public ArrayAdapter(Context context, int resource, int textViewResourceId, T[] objects) : this(context, resource, textViewResourceId, objects.ToList()) { }
        public ArrayAdapter(Context context, int resource, int textViewResourceId, IList<T> objects)
        {
            Context = context;
            _resource = _dropDownResource = resource;
            _textViewId = textViewResourceId;
            _items = objects as List<T> ?? objects.ToList();
        }

        public Context Context { get; }
        public override int Count => _items.Count;
        public override T this[int position] => _items[position];
        public new T GetItem(int position) => _items[position];
        public override long GetItemId(int position) => position;
        public int GetPosition(T item) => _items.IndexOf(item);
        public void Add(T item) { _items.Add(item); NotifyDataSetChanged(); }
        public void AddAll(ICollection<T> items) { _items.AddRange(items); NotifyDataSetChanged(); }
        public void Insert(T item, int index) { _items.Insert(index, item); NotifyDataSetChanged(); }
        public void Remove(T item) { _items.Remove(item); NotifyDataSetChanged(); }
        public void Clear() { _items.Clear(); NotifyDataSetChanged(); }
        public void SetDropDownViewResource(int resource) => _dropDownResource = resource;

        public override View GetView(int position, View convertView, ViewGroup parent) => Bind(position, convertView, parent, _resource);
        public override View GetDropDownView(int position, View convertView, ViewGroup parent) => Bind(position, convertView, parent, _dropDownResource);

        View Bind(int position, View convertView, ViewGroup parent, int resource)
        {
            var view = convertView ?? LayoutInflater.From(Context).Inflate(resource, parent, false);
            // Lenient where Android throws: a root that is not a TextView and has no Text1 child,
            // or a text view id that is not found, leaves the text unset, and a null item gives
            // null text.
            var text = _textViewId == 0 ? view as TextView : view.FindViewById<TextView>(_textViewId);
            if (text == null && view is ViewGroup) text = view.FindViewById<TextView>(Android.Resource.Id.Text1);
            if (text != null) text.Text = _items[position]?.ToString();
            return view;
        }
    }

    public abstract class AdapterView : ViewGroup
    {
        public const int InvalidPosition = -1;
        protected AdapterView(Context context) : base(context) { }
        protected AdapterView(Context context, IAttributeSet attrs) : base(context, attrs) { }

        public class ItemClickEventArgs : EventArgs
        {
            public ItemClickEventArgs(AdapterView parent, View view, int position, long id) { Parent = parent; View = view; Position = position; Id = id; }
            public AdapterView Parent { get; }
            public View View { get; }
            public int Position { get; }
            public long Id { get; }
        }

        public class ItemLongClickEventArgs : EventArgs
        {
            public ItemLongClickEventArgs(bool handled, AdapterView parent, View view, int position, long id) { Handled = handled; Parent = parent; View = view; Position = position; Id = id; }
            public bool Handled { get; set; }
            public AdapterView Parent { get; }
            public View View { get; }
            public int Position { get; }
            public long Id { get; }
        }

        public class ItemSelectedEventArgs : EventArgs
        {
            public ItemSelectedEventArgs(AdapterView parent, View view, int position, long id) { Parent = parent; View = view; Position = position; Id = id; }
            public AdapterView Parent { get; }
            public View View { get; }
            public int Position { get; }
            public long Id { get; }
        }

        public class NothingSelectedEventArgs : EventArgs
        {
            public NothingSelectedEventArgs(AdapterView parent) { Parent = parent; }
            public AdapterView Parent { get; }
        }
    }

    public abstract class AdapterView<T> : AdapterView where T : class, IAdapter
    {
        T _adapter;
        readonly Observer _observer;
        int _selected = InvalidPosition, _told = InvalidPosition;

        protected AdapterView(Context context) : base(context) { _observer = new Observer(this); }
        protected AdapterView(Context context, IAttributeSet attrs) : base(context, attrs) { _observer = new Observer(this); }

        public virtual T Adapter
        {
            get => _adapter;
            set
            {
                _adapter?.UnregisterDataSetObserver(_observer);
                _adapter = value;
                _adapter?.RegisterDataSetObserver(_observer);
                _selected = _adapter != null && _adapter.Count > 0 && SelectsFirst ? 0 : InvalidPosition;
                _told = InvalidPosition;
                Populate();
                if (_selected >= 0) RaiseSelected();
            }
        }

        internal virtual bool SelectsFirst => false;

        public int Count => _adapter?.Count ?? 0;
        public int SelectedItemPosition => _selected;
        public long SelectedItemId => _selected >= 0 ? _adapter.GetItemId(_selected) : long.MinValue;
        public Java.Lang.Object SelectedItem => _selected >= 0 && _selected < Count ? _adapter.GetItem(_selected) : null;
        public View SelectedView => GetChildAt(_selected);
        public Java.Lang.Object GetItemAtPosition(int position) => _adapter?.GetItem(position);
        public int FirstVisiblePosition => 0;
        public int LastVisiblePosition => ChildCount - 1;

        public virtual void SetSelection(int position)
        {
            if (position == _selected || position < 0 || position >= Count) { _selected = position < Count ? position : _selected; return; }
            _selected = position;
            RaiseSelected();
        }

        // As Android after the layout that follows setSelection/setAdapter: the listener is told on the
        // main thread, once, of the selection then held, where it is not the one last told.
        void RaiseSelected() => Android.App.HostEnvironment.Post(() =>
        {
            if (_selected < 0 || _selected == _told) return;
            _told = _selected;
            ItemSelected?.Invoke(this, new ItemSelectedEventArgs(this, GetChildAt(_selected), _selected, _adapter.GetItemId(_selected)));
        });

        internal void Populate()
        {
            var old = Children.ToList();
            RemoveAllViews();
            // Builds a child view for every item at once, reusing the old child at the same index
            // as convertView, where Android's list views create only the rows on screen; hence
            // FirstVisiblePosition is fixed at 0.
            for (int i = 0; i < Count; i++)
                AddView(_adapter.GetView(i, i < old.Count ? old[i] : null, this));
            if (_selected >= Count) _selected = Count > 0 && SelectsFirst ? 0 : InvalidPosition;
        }

        public event EventHandler<ItemClickEventArgs> ItemClick;
        public event EventHandler<ItemLongClickEventArgs> ItemLongClick;
        public event EventHandler<ItemSelectedEventArgs> ItemSelected;
        public event EventHandler<NothingSelectedEventArgs> NothingSelected;

        /// <summary>Host: a tap on the item at the position (selects it in a Spinner).</summary>
        public virtual bool PerformItemClick(View view, int position, long id) => Android.App.HostEnvironment.OnMain(() => ItemClick_(view, position, id));

        bool ItemClick_(View view, int position, long id)
        {
            if (this is Spinner) { SetSelection(position); return true; }
            if (ItemClick == null) return false;
            ItemClick(this, new ItemClickEventArgs(this, view, position, id));
            return true;
        }

        public bool PerformItemClick(int position) => PerformItemClick(GetChildAt(position), position, _adapter.GetItemId(position));

        sealed class Observer : DataSetObserver
        {
            readonly AdapterView<T> _view;
            public Observer(AdapterView<T> view) { _view = view; }
            public override void OnChanged() => _view.Populate();
            public override void OnInvalidated() => _view.Populate();
        }
    }

    public abstract class AbsListView : AdapterView<IListAdapter>
    {
        protected AbsListView(Context context) : base(context) { }
        protected AbsListView(Context context, IAttributeSet attrs) : base(context, attrs) { }
        public ChoiceMode ChoiceMode { get; set; }
        public bool SmoothScrollbarEnabled { get; set; }
        public bool FastScrollEnabled { get; set; }
        /// <summary>
        /// Both do nothing here: nothing scrolls and no checked state is kept, and Scroll and
        /// ScrollStateChanged are never raised, unlike Android.
        /// </summary>
        public void SmoothScrollToPosition(int position) { }
        public void SetItemChecked(int position, bool value) { }
        public event EventHandler<ScrollEventArgs> Scroll;
        public event EventHandler<ScrollStateChangedEventArgs> ScrollStateChanged;
        public class ScrollEventArgs : EventArgs { public int FirstVisibleItem { get; set; } public int VisibleItemCount { get; set; } public int TotalItemCount { get; set; } }
        public class ScrollStateChangedEventArgs : EventArgs { public ScrollState ScrollState { get; set; } }
        public interface IOnScrollListener : IJavaObject
        {
            void OnScroll(AbsListView view, int firstVisibleItem, int visibleItemCount, int totalItemCount);
            void OnScrollStateChanged(AbsListView view, ScrollState scrollState);
        }
    }

    public enum ScrollState { Idle = 0, TouchScroll = 1, Fling = 2 }
    public enum ChoiceMode { None = 0, Single = 1, Multiple = 2 }

    public class ListView : AbsListView
    {
        public ListView(Context context) : base(context) { }
        public ListView(Context context, IAttributeSet attrs) : base(context, attrs) { }
        public int DividerHeight { get; set; }
        public Android.Graphics.Drawables.Drawable Divider { get; set; }
    }

    public class GridView : AbsListView
    {
        public GridView(Context context) : base(context) { }
        public GridView(Context context, IAttributeSet attrs) : base(context, attrs) { }
        public int NumColumns { get; set; }
        public void SetNumColumns(int n) => NumColumns = n;
    }

    public class Spinner : AdapterView<ISpinnerAdapter>
    {
        public Spinner(Context context) : base(context) { }
        public Spinner(Context context, IAttributeSet attrs) : base(context, attrs) { }
        public Spinner(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs) { }
        internal override bool SelectsFirst => true;
        public string Prompt { get; set; }
        public int DropDownWidth { get; set; }
        public void SetPopupBackgroundResource(int resId) { }
        public void SetPopupBackgroundDrawable(Android.Graphics.Drawables.Drawable background) { }
        public void SetSelection(int position, bool animate) => SetSelection(position);
    }
}

namespace Android.Database
{
    // Stand-in for Android.Database.DataSetObserver: told when an adapter's data changes.
    public abstract class DataSetObserver : Java.Lang.Object
    {
        public virtual void OnChanged() { }
        public virtual void OnInvalidated() { }
    }
}
