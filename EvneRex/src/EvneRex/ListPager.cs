/*
 * Turns a horizontal RecyclerView into a snapping pager and reports the current page. On API 23
 * and later, scroll changes come through the view's ScrollChange event, and before that through
 * the ViewTreeObserver. Both paths lead into OnScrollChanged. OnDestroyView must be called to
 * remove whichever listener was added.
 */
using Android.OS;
using Android.Views;
using AndroidX.RecyclerView.Widget;

namespace EvneRex
{
    public class ListPager : Java.Lang.Object, ViewTreeObserver.IOnScrollChangedListener, IDestroyable
    {
        private LinearLayoutManager _linearManager;
        private PagerSnapHelper _pagerHelper;
        private RecyclerView _list;

        public int PageIndex { get; private set; }
        public int PagesCount { get; set; }
        public event System.EventHandler PageIndexChanged;

        public ListPager(RecyclerView list)
        {
            _list = list;
            _linearManager = new LinearLayoutManagerWithSmoothScroller(_list.Context, LinearLayoutManager.Horizontal, false);

            _list.SetLayoutManager(_linearManager);

            if ((int)Build.VERSION.SdkInt >= 23)
                _list.ScrollChange += OnScrollChange;
            else
                _list.ViewTreeObserver.AddOnScrollChangedListener(this);

            _pagerHelper = new PagerSnapHelper();
            _pagerHelper.AttachToRecyclerView(_list);
        }

        private void OnScrollChange(object sender, View.ScrollChangeEventArgs e)
        {
            OnScrollChanged();
        }

        public void OnScrollChanged()
        {
            var first = _linearManager.FindFirstCompletelyVisibleItemPosition();
            var last = _linearManager.FindLastCompletelyVisibleItemPosition();

            // A page counts only when exactly one item is fully visible, as after the snap
            // settles. In mid-scroll, two partial items give -1 or first != last. Indices at or
            // beyond PagesCount are ignored.
            if (first > -1 &&
                first == last &&
                first != PageIndex &&
                first < PagesCount)
            {
                PageIndex = first;
                PageIndexChanged?.Invoke(this, System.EventArgs.Empty);
            }
        }

        public void OnDestroyView()
        {
            // Uses the same API-level branch as the constructor, so the listener that was actually
            // registered is the one removed.
            if ((int)Build.VERSION.SdkInt >= 23)
            {
                if (_list != null)
                    _list.ScrollChange -= OnScrollChange;
            }
            else
            {
                if (_list != null)
                    _list.ViewTreeObserver.RemoveOnScrollChangedListener(this);
            }
        }
    }
}
