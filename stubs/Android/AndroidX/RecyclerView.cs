// Stand-in for AndroidX.RecyclerView and AndroidX.ViewPager (AndroidX): RecyclerView asks its
// adapter for view holders (create + bind) for every item so the items stand in the tree, and
// rebinds on the adapter's Notify calls; scrolling only moves the first position and tells the
// scroll listeners. ViewPager instantiates every page of its adapter.
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Content;
using Android.Graphics;
using Android.Runtime;
using Android.Util;
using Android.Views;

namespace AndroidX.RecyclerView.Widget
{
    public class RecyclerView : ViewGroup
    {
        public const int NoPosition = -1, Horizontal = 0, Vertical = 1, ScrollStateIdle = 0, ScrollStateDragging = 1, ScrollStateSettling = 2;
        Adapter _adapter;
        LayoutManager _layout;
        internal readonly List<ViewHolder> Holders = new List<ViewHolder>();
        readonly List<OnScrollListener> _scrollListeners = new List<OnScrollListener>();
        readonly List<ItemDecoration> _decorations = new List<ItemDecoration>();

        public RecyclerView(Context context) : base(context) { }
        public RecyclerView(Context context, IAttributeSet attrs) : base(context, attrs) { }
        public RecyclerView(Context context, IAttributeSet attrs, int defStyle) : base(context, attrs) { }
        protected RecyclerView(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }

        public bool HasFixedSize { get; set; }
        public void SetHasFixedSize(bool hasFixedSize) => HasFixedSize = hasFixedSize;
        public bool NestedScrollingEnabled { get; set; } = true;
        public ItemAnimator GetItemAnimator() => _animator;
        ItemAnimator _animator = new DefaultItemAnimator();
        public void SetItemAnimator(ItemAnimator animator) => _animator = animator;
        public int ScrollState { get; private set; }
        /// <summary>
        /// The cache size is ignored, since this stub keeps one holder per item.
        /// </summary>
        public void SetItemViewCacheSize(int size) { }
        public OnFlingListener FlingListener { get; set; }

        public Adapter GetAdapter() => _adapter;
        public virtual void SetAdapter(Adapter adapter)
        {
            if (_adapter == adapter) return;
            if (_adapter != null) { _adapter.Views.Remove(this); _adapter.OnDetachedFromRecyclerView(this); }
            Clear();
            _adapter = adapter;
            if (adapter != null) { adapter.Views.Add(this); adapter.OnAttachedToRecyclerView(this); }
            Rebuild();
            // The next layout pass lays out the items the adapter holds by then.
            Post(() => { if (_adapter == adapter && adapter != null && Holders.Count != adapter.ItemCount) Rebuild(); });
        }

        public LayoutManager GetLayoutManager() => _layout;
        public void SetLayoutManager(LayoutManager layout)
        {
            _layout = layout;
            if (layout != null) layout.RecyclerView = this;
            Rebuild();
        }

        void Clear()
        {
            foreach (var h in Holders) { RemoveView(h.ItemView); _adapter?.OnViewRecycled(h); }
            Holders.Clear();
        }

        // Items are laid out only with both an adapter and a layout manager, as on a device.
        internal void Rebuild()
        {
            // Unlike AndroidX, which creates holders only for items in view and recycles them as
            // the list scrolls, every item here gets its own holder and child view. A holder is
            // reused only at the same position with the same view type.
            if (_adapter == null || _layout == null) { Clear(); return; }
            int count = _adapter.ItemCount;
            for (int i = 0; i < count; i++)
            {
                var type = _adapter.GetItemViewType(i);
                if (i < Holders.Count && Holders[i].ItemViewType == type) Bind(Holders[i], i);
                else
                {
                    if (i < Holders.Count) Remove(i);
                    Insert(i);
                }
            }
            while (Holders.Count > count) Remove(Holders.Count - 1);
        }

        ViewHolder Create(int position)
        {
            var type = _adapter.GetItemViewType(position);
            var holder = _adapter.OnCreateViewHolder(this, type) ?? throw new Java.Lang.IllegalStateException("OnCreateViewHolder returned null");
            holder.ItemViewType = type;
            holder.Owner = this;
            return holder;
        }

        void Bind(ViewHolder holder, int position, IList<Java.Lang.Object> payloads = null)
        {
            holder.BoundPosition = position;
            if (payloads != null && payloads.Count > 0) _adapter.OnBindViewHolder(holder, position, payloads);
            else _adapter.OnBindViewHolder(holder, position);
        }

        internal void Insert(int position)
        {
            var holder = Create(position);
            Holders.Insert(position, holder);
            if (holder.ItemView.Parent is ViewGroup old) old.RemoveView(holder.ItemView);
            AddView(holder.ItemView, position);
            _adapter.OnViewAttachedToWindow(holder);
            Bind(holder, position);
        }

        internal void Remove(int position)
        {
            var holder = Holders[position];
            Holders.RemoveAt(position);
            RemoveView(holder.ItemView);
            _adapter.OnViewDetachedFromWindow(holder);
            _adapter.OnViewRecycled(holder);
        }

        internal void Changed(int start, int count, Java.Lang.Object payload)
        {
            if (_layout == null) return;
            for (int i = start; i < start + count && i < Holders.Count; i++)
                Bind(Holders[i], i, payload == null ? null : new List<Java.Lang.Object> { payload });
        }

        internal void Inserted(int start, int count) { if (_layout == null) return; for (int i = 0; i < count; i++) Insert(start + i); Renumber(); }
        internal void Removed(int start, int count) { if (_layout == null) return; for (int i = 0; i < count && start < Holders.Count; i++) Remove(start); Renumber(); }
        internal void Moved(int from, int to)
        {
            if (_layout == null || from >= Holders.Count || to >= Holders.Count) return;
            var h = Holders[from];
            Holders.RemoveAt(from);
            Holders.Insert(to, h);
            RemoveView(h.ItemView);
            AddView(h.ItemView, to);
            Renumber();
        }

        void Renumber() { for (int i = 0; i < Holders.Count; i++) Holders[i].BoundPosition = i; }

        public ViewHolder FindViewHolderForAdapterPosition(int position) => position >= 0 && position < Holders.Count ? Holders[position] : null;
        public ViewHolder FindViewHolderForLayoutPosition(int position) => FindViewHolderForAdapterPosition(position);
        public ViewHolder GetChildViewHolder(View child) => Holders.FirstOrDefault(h => h.ItemView == child);
        public ViewHolder FindContainingViewHolder(View view)
        {
            while (view != null) { var h = GetChildViewHolder(view); if (h != null) return h; view = view.Parent as View; }
            return null;
        }
        public int GetChildAdapterPosition(View child) => GetChildViewHolder(child)?.AdapterPosition ?? NoPosition;
        public int GetChildLayoutPosition(View child) => GetChildAdapterPosition(child);

        public void AddOnScrollListener(OnScrollListener listener) => _scrollListeners.Add(listener);
        public void RemoveOnScrollListener(OnScrollListener listener) => _scrollListeners.Remove(listener);
        public void ClearOnScrollListeners() => _scrollListeners.Clear();
        public void AddItemDecoration(ItemDecoration decoration) => _decorations.Add(decoration);
        public void RemoveItemDecoration(ItemDecoration decoration) => _decorations.Remove(decoration);
        public int ItemDecorationCount => _decorations.Count;

        public virtual void ScrollToPosition(int position) => _layout?.ScrollToPosition(position);
        public virtual void SmoothScrollToPosition(int position) => _layout?.SmoothScrollToPosition(this, new State(this), position);
        /// <summary>
        /// This stub jumps at once instead of animating. Listeners get OnScrolled and then the idle
        /// state, with no dragging or settling state first.
        /// </summary>
        public void SmoothScrollBy(int dx, int dy) => ScrolledBy(dx, dy);

        // Tells the listeners of a scroll (by the host or by the layout manager).
        internal void ScrolledBy(int dx, int dy)
        {
            ScrollX += dx;
            ScrollY += dy;
            RaiseScrollChange(ScrollX, ScrollY, ScrollX - dx, ScrollY - dy);
            foreach (var l in _scrollListeners.ToArray()) l.OnScrolled(this, dx, dy);
            // Each scroll here ends straight in the idle state.
            foreach (var l in _scrollListeners.ToArray()) l.OnScrollStateChanged(this, ScrollStateIdle);
        }

        /// <summary>Host: a swipe on the list that brings the item at the position to the front.</summary>
        public void PerformScrollTo(int position)
        {
            if (_layout == null) return;
            var from = _layout.First;
            _layout.First = position;
            // The deltas count item positions, not pixels as AndroidX reports. For example, going
            // from position 2 to 5 in a vertical list gives dy = 3.
            ScrolledBy(_layout.CanScrollHorizontally() ? position - from : 0, _layout.CanScrollVertically() ? position - from : 0);
        }

        public new class LayoutParams : MarginLayoutParams
        {
            public LayoutParams(int width, int height) : base(width, height) { }
            public LayoutParams(ViewGroup.LayoutParams source) : base(source) { }
        }

        protected override ViewGroup.LayoutParams GenerateDefaultLayoutParams() => new LayoutParams(ViewGroup.LayoutParams.WrapContent, ViewGroup.LayoutParams.WrapContent);

        public abstract class Adapter : Java.Lang.Object
        {
            internal readonly List<RecyclerView> Views = new List<RecyclerView>();
            protected Adapter() { }
            protected Adapter(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }
            public abstract int ItemCount { get; }
            public abstract ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType);
            public abstract void OnBindViewHolder(ViewHolder holder, int position);
            public virtual void OnBindViewHolder(ViewHolder holder, int position, IList<Java.Lang.Object> payloads) => OnBindViewHolder(holder, position);
            public virtual int GetItemViewType(int position) => 0;
            public virtual long GetItemId(int position) => NoPosition;
            public bool HasStableIds { get; set; }
            public void SetHasStableIds(bool hasStableIds) => HasStableIds = hasStableIds;
            public virtual void OnAttachedToRecyclerView(RecyclerView recyclerView) { }
            public virtual void OnDetachedFromRecyclerView(RecyclerView recyclerView) { }
            public virtual void OnViewAttachedToWindow(Java.Lang.Object holder) { }
            public virtual void OnViewDetachedFromWindow(Java.Lang.Object holder) { }
            public virtual void OnViewRecycled(Java.Lang.Object holder) { }
            void Each(Action<RecyclerView> a) { foreach (var v in Views.ToArray()) a(v); }
            public void NotifyDataSetChanged() => Each(v => v.Rebuild());
            public void NotifyItemChanged(int position) => Each(v => v.Changed(position, 1, null));
            public void NotifyItemChanged(int position, Java.Lang.Object payload) => Each(v => v.Changed(position, 1, payload));
            public void NotifyItemRangeChanged(int positionStart, int itemCount) => Each(v => v.Changed(positionStart, itemCount, null));
            public void NotifyItemRangeChanged(int positionStart, int itemCount, Java.Lang.Object payload) => Each(v => v.Changed(positionStart, itemCount, payload));
            public void NotifyItemInserted(int position) => Each(v => v.Inserted(position, 1));
            public void NotifyItemRangeInserted(int positionStart, int itemCount) => Each(v => v.Inserted(positionStart, itemCount));
            public void NotifyItemRemoved(int position) => Each(v => v.Removed(position, 1));
            public void NotifyItemRangeRemoved(int positionStart, int itemCount) => Each(v => v.Removed(positionStart, itemCount));
            public void NotifyItemMoved(int fromPosition, int toPosition) => Each(v => v.Moved(fromPosition, toPosition));
        }

        public abstract class ViewHolder : Java.Lang.Object
        {
            internal RecyclerView Owner;
            internal int BoundPosition = NoPosition;
            protected ViewHolder(View itemView) { ItemView = itemView ?? throw new ArgumentNullException(nameof(itemView)); }
            protected ViewHolder(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }
            public View ItemView { get; }
            public int ItemViewType { get; internal set; }
            public int AdapterPosition => Owner == null ? NoPosition : Owner.Holders.IndexOf(this);
            public int LayoutPosition => AdapterPosition;
            public int BindingAdapterPosition => AdapterPosition;
            public int AbsoluteAdapterPosition => AdapterPosition;
            public int OldPosition => BoundPosition;
            public long ItemId => Owner?.GetAdapter()?.GetItemId(AdapterPosition) ?? NoPosition;
            public bool IsRecyclable { get; private set; } = true;
            public void SetIsRecyclable(bool recyclable) => IsRecyclable = recyclable;
        }

        public abstract class LayoutManager : Java.Lang.Object
        {
            internal RecyclerView RecyclerView;
            internal int First;
            public int ChildCount => RecyclerView?.ChildCount ?? 0;
            public int ItemCount => RecyclerView?.GetAdapter()?.ItemCount ?? 0;
            public View GetChildAt(int index) => RecyclerView?.GetChildAt(index);
            public virtual View FindViewByPosition(int position) => RecyclerView?.FindViewHolderForAdapterPosition(position)?.ItemView;
            public int GetPosition(View view) => RecyclerView?.GetChildAdapterPosition(view) ?? NoPosition;
            public virtual bool CanScrollHorizontally() => false;
            public virtual bool CanScrollVertically() => false;
            public virtual void ScrollToPosition(int position) => RecyclerView?.PerformScrollTo(position);
            public virtual void SmoothScrollToPosition(RecyclerView recyclerView, State state, int position) => ScrollToPosition(position);
            public void StartSmoothScroll(SmoothScroller smoothScroller)
            {
                smoothScroller.Start();
                // Start does nothing here, so a smooth scroll jumps straight to the target with no
                // animation or scroll vector.
                ScrollToPosition(smoothScroller.TargetPosition);
            }
            public virtual void OffsetChildrenHorizontal(int dx) { }
            public virtual void OffsetChildrenVertical(int dy) { }
            /// <summary>
            /// Always false, and RequestLayout does nothing. AndroidX would report a running smooth
            /// scroll and schedule a layout pass.
            /// </summary>
            public bool IsSmoothScrolling => false;
            public void RequestLayout() { }
        }

        public class State : Java.Lang.Object
        {
            readonly RecyclerView _view;
            public State() { }
            internal State(RecyclerView view) { _view = view; }
            public int ItemCount => _view?.GetAdapter()?.ItemCount ?? 0;
            /// <summary>
            /// Always NoPosition here, even while a scroll toward a position is under way.
            /// </summary>
            public int TargetScrollPosition => NoPosition;
        }

        public abstract class OnScrollListener : Java.Lang.Object
        {
            public virtual void OnScrolled(RecyclerView recyclerView, int dx, int dy) { }
            public virtual void OnScrollStateChanged(RecyclerView recyclerView, int newState) { }
        }

        public abstract class OnFlingListener : Java.Lang.Object
        {
            public abstract bool OnFling(int velocityX, int velocityY);
        }

        public abstract class ItemDecoration : Java.Lang.Object
        {
            public virtual void GetItemOffsets(Rect outRect, View view, RecyclerView parent, State state) { }
            public virtual void OnDraw(Canvas c, RecyclerView parent, State state) { }
        }

        public abstract class ItemAnimator : Java.Lang.Object
        {
            public bool SupportsChangeAnimations { get; set; } = true;
        }

        public abstract class SmoothScroller : Java.Lang.Object
        {
            public int TargetPosition { get; set; } = NoPosition;
            internal void Start() { }
            public virtual PointF ComputeScrollVectorForPosition(int targetPosition) => null;
        }
    }

    public class DefaultItemAnimator : RecyclerView.ItemAnimator { }
    public class SimpleItemAnimator : RecyclerView.ItemAnimator { }

    public class LinearLayoutManager : RecyclerView.LayoutManager
    {
        public const int Horizontal = 0, Vertical = 1, InvalidOffset = int.MinValue;
        public LinearLayoutManager(Context context) : this(context, Vertical, false) { }
        public LinearLayoutManager(Context context, int orientation, bool reverseLayout) { Orientation = orientation; ReverseLayout = reverseLayout; }
        public int Orientation { get; set; }
        public bool ReverseLayout { get; set; }
        public bool StackFromEnd { get; set; }
        public override bool CanScrollHorizontally() => Orientation == Horizontal;
        public override bool CanScrollVertically() => Orientation == Vertical;
        int Visible(int p) => ItemCount == 0 ? RecyclerView.NoPosition : Math.Clamp(p, 0, ItemCount - 1);
        public int FindFirstVisibleItemPosition() => Visible(First);
        public int FindFirstCompletelyVisibleItemPosition() => Visible(First);
        /// <summary>
        /// Every item stands in the tree, so the last item always counts as visible. AndroidX
        /// instead gives the last item on screen.
        /// </summary>
        public int FindLastVisibleItemPosition() => Visible(ItemCount - 1);
        public int FindLastCompletelyVisibleItemPosition() => Visible(ItemCount - 1);
        /// <summary>
        /// The offset is ignored, and only the first position moves.
        /// </summary>
        public void ScrollToPositionWithOffset(int position, int offset) => ScrollToPosition(position);
        public virtual PointF ComputeScrollVectorForPosition(int targetPosition)
        {
            var direction = targetPosition < First != ReverseLayout ? -1 : 1;
            return Orientation == Horizontal ? new PointF(direction, 0) : new PointF(0, direction);
        }
    }

    public class GridLayoutManager : LinearLayoutManager
    {
        public GridLayoutManager(Context context, int spanCount) : base(context) { SpanCount = spanCount; }
        public GridLayoutManager(Context context, int spanCount, int orientation, bool reverseLayout) : base(context, orientation, reverseLayout) { SpanCount = spanCount; }
        public int SpanCount { get; set; }
        public SpanSizeLookup SpanSizeLookupValue { get; private set; }
        /// <summary>
        /// The lookup is stored but never used, so no item spans more than one column.
        /// </summary>
        public void SetSpanSizeLookup(SpanSizeLookup lookup) => SpanSizeLookupValue = lookup;
        public abstract class SpanSizeLookup : Java.Lang.Object
        {
            public abstract int GetSpanSize(int position);
        }
    }

    public class LinearSmoothScroller : RecyclerView.SmoothScroller
    {
        public const int SnapToStart = -1, SnapToEnd = 1, SnapToAny = 0;
        public LinearSmoothScroller(Context context) { }
        protected virtual int VerticalSnapPreference => SnapToAny;
        protected virtual int HorizontalSnapPreference => SnapToAny;
        protected virtual float CalculateSpeedPerPixel(DisplayMetrics displayMetrics) => 25f / (int)displayMetrics.DensityDpi;
    }

    public abstract class SnapHelper : RecyclerView.OnFlingListener
    {
        protected RecyclerView Attached { get; private set; }
        public virtual void AttachToRecyclerView(RecyclerView recyclerView) { Attached = recyclerView; if (recyclerView != null) recyclerView.FlingListener = this; }
        /// <summary>
        /// Flings are never snapped. AndroidX snap helpers compute a target position and scroll to
        /// it.
        /// </summary>
        public override bool OnFling(int velocityX, int velocityY) => false;
        public virtual View FindSnapView(RecyclerView.LayoutManager layoutManager) => layoutManager.FindViewByPosition(layoutManager.First);
    }

    public class PagerSnapHelper : SnapHelper { }
    public class LinearSnapHelper : SnapHelper { }

    public class ItemTouchHelper : RecyclerView.ItemDecoration
    {
        public const int Up = 1, Down = 2, Left = 4, Right = 8, Start = 16, End = 32, ActionStateIdle = 0, ActionStateSwipe = 1, ActionStateDrag = 2;
        readonly Callback _callback;
        RecyclerView _view;
        public ItemTouchHelper(Callback callback) { _callback = callback; }
        public void AttachToRecyclerView(RecyclerView recyclerView) => _view = recyclerView;
        /// <summary>
        /// Manual drag start does nothing; drags come only from PerformDrag.
        /// </summary>
        public void StartDrag(RecyclerView.ViewHolder viewHolder) { }

        /// <summary>Host: drags the item at one position onto another, if the callback allows dragging.</summary>
        public bool PerformDrag(int from, int to)
        {
            var source = _view?.FindViewHolderForAdapterPosition(from);
            var target = _view?.FindViewHolderForAdapterPosition(to);
            if (source == null || target == null || (_callback.GetMovementFlags(_view, source) & 0xFF0000) == 0) return false;
            return _callback.OnMove(_view, source, target);
        }

        /// <summary>Host: swipes the item at the position away, if the callback allows swiping.</summary>
        public bool PerformSwipe(int position, int direction)
        {
            var holder = _view?.FindViewHolderForAdapterPosition(position);
            if (holder == null || ((_callback.GetMovementFlags(_view, holder) >> 8) & direction) == 0) return false;
            // The callback is told at once, with no swipe animation, ClearView or
            // OnSelectedChanged call as AndroidX would make.
            _callback.OnSwiped(holder, direction);
            return true;
        }

        public abstract class Callback : Java.Lang.Object
        {
            public static int MakeMovementFlags(int dragFlags, int swipeFlags) => swipeFlags << 8 | dragFlags << 16;
            public abstract int GetMovementFlags(RecyclerView recyclerView, RecyclerView.ViewHolder viewHolder);
            public abstract bool OnMove(RecyclerView recyclerView, RecyclerView.ViewHolder viewHolder, RecyclerView.ViewHolder target);
            public abstract void OnSwiped(RecyclerView.ViewHolder viewHolder, int direction);
            public virtual bool IsLongPressDragEnabled => true;
            public virtual bool IsItemViewSwipeEnabled => true;
            public virtual void ClearView(RecyclerView recyclerView, RecyclerView.ViewHolder viewHolder) { }
            public virtual void OnSelectedChanged(RecyclerView.ViewHolder viewHolder, int actionState) { }
        }
    }
}

namespace AndroidX.ViewPager.Widget
{
    public abstract class PagerAdapter : Java.Lang.Object
    {
        public const int PositionUnchanged = -1, PositionNone = -2;
        internal readonly List<ViewPager> Pagers = new List<ViewPager>();
        public abstract int Count { get; }
        public abstract bool IsViewFromObject(View view, Java.Lang.Object @object);
        public virtual Java.Lang.Object InstantiateItem(ViewGroup container, int position) => throw new NotSupportedException("InstantiateItem is not implemented");
        public virtual void DestroyItem(ViewGroup container, int position, Java.Lang.Object @object) { }
        public virtual void StartUpdate(ViewGroup container) { }
        public virtual void FinishUpdate(ViewGroup container) { }
        public virtual void SetPrimaryItem(ViewGroup container, int position, Java.Lang.Object @object) { }
        public virtual int GetItemPosition(Java.Lang.Object @object) => PositionUnchanged;
        public virtual Java.Lang.ICharSequence GetPageTitleFormatted(int position) => null;
        public string GetPageTitle(int position) => GetPageTitleFormatted(position)?.ToString();
        public virtual float GetPageWidth(int position) => 1;
        /// <summary>
        /// AndroidX asks GetItemPosition for each item to drop or move pages. This stub only trims
        /// or appends pages to match Count.
        /// </summary>
        public virtual void NotifyDataSetChanged() { foreach (var p in Pagers.ToArray()) p.Populate(); }
    }

    public class ViewPager : ViewGroup
    {
        PagerAdapter _adapter;
        readonly List<Java.Lang.Object> _items = new List<Java.Lang.Object>();
        readonly List<IOnPageChangeListener> _listeners = new List<IOnPageChangeListener>();
        int _current;

        public ViewPager(Context context) : base(context) { }
        public ViewPager(Context context, IAttributeSet attrs) : base(context, attrs) { }

        public int OffscreenPageLimit { get; set; } = 1;
        public int PageMargin { get; set; }
        public int CurrentItem { get => _current; set => SetCurrentItem(value, false); }

        public PagerAdapter Adapter
        {
            get => _adapter;
            set
            {
                if (_adapter != null)
                {
                    _adapter.StartUpdate(this);
                    for (int i = 0; i < _items.Count; i++) _adapter.DestroyItem(this, i, _items[i]);
                    _adapter.FinishUpdate(this);
                    _adapter.Pagers.Remove(this);
                }
                _items.Clear();
                RemoveAllViews();
                _adapter = value;
                _current = 0;
                if (value == null) return;
                value.Pagers.Add(this);
                Populate();
                AdapterChange?.Invoke(this, EventArgs.Empty);
            }
        }

        // Instantiates every page (so all pages stand in the tree) and marks the current one.
        internal void Populate()
        {
            if (_adapter == null) return;
            _adapter.StartUpdate(this);
            while (_items.Count > _adapter.Count) { _adapter.DestroyItem(this, _items.Count - 1, _items[^1]); _items.RemoveAt(_items.Count - 1); }
            // OffscreenPageLimit is ignored here, so every page is instantiated, while AndroidX
            // keeps only the pages within that limit around the current one.
            for (int i = _items.Count; i < _adapter.Count; i++) _items.Add(_adapter.InstantiateItem(this, i));
            if (_items.Count > 0) _adapter.SetPrimaryItem(this, Math.Min(_current, _items.Count - 1), _items[Math.Min(_current, _items.Count - 1)]);
            _adapter.FinishUpdate(this);
        }

        public void SetCurrentItem(int item, bool smoothScroll)
        {
            if (_adapter == null || _adapter.Count == 0) return;
            item = Math.Clamp(item, 0, _adapter.Count - 1);
            // Smooth scrolling is ignored. The page switches at once, and OnPageScrolled and
            // OnPageScrollStateChanged are never called.
            if (item == _current) return;
            _current = item;
            _adapter.StartUpdate(this);
            _adapter.SetPrimaryItem(this, item, _items[item]);
            _adapter.FinishUpdate(this);
            PageSelected?.Invoke(this, new PageSelectedEventArgs(item));
            foreach (var l in _listeners.ToArray()) l.OnPageSelected(item);
        }

        /// <summary>The view of the page at the position (null when it has none).</summary>
        public View GetPageView(int position)
            => Children.FirstOrDefault(c => position < _items.Count && _adapter.IsViewFromObject(c, _items[position]));

        public void AddOnPageChangeListener(IOnPageChangeListener listener) => _listeners.Add(listener);
        public void RemoveOnPageChangeListener(IOnPageChangeListener listener) => _listeners.Remove(listener);
        public void ClearOnPageChangeListeners() => _listeners.Clear();
        public event EventHandler<PageSelectedEventArgs> PageSelected;
        public event EventHandler AdapterChange;

        public interface IOnPageChangeListener : IJavaObject
        {
            void OnPageScrollStateChanged(int state);
            void OnPageScrolled(int position, float positionOffset, int positionOffsetPixels);
            void OnPageSelected(int position);
        }

        public class PageSelectedEventArgs : EventArgs
        {
            public PageSelectedEventArgs(int position) { Position = position; }
            public int Position { get; }
        }
    }
}
