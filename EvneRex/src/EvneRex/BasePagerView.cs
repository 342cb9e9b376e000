/*
 * Adds optional paging to a layout. When paging is on, a ListPager wraps the subclass's List, and
 * each page change reselects the matching dot in Dots and is re-raised as PageIndexChanged.
 * PageIndex and PagesCount read through to the pager, so they rely on paging being enabled.
 */
using Android.Content;
using Android.Widget;
using AndroidX.RecyclerView.Widget;
using System;

namespace EvneRex
{
    public class BasePagerView : BaseRelativeLayout, IDestroyable
    {
        private bool _enablePaging;

        #region Bindings

        [Bind(Resource.Id.Dots)]
        public DotsView Dots { get; protected set; }

        #endregion

        #region Properties

        /// <summary>
        /// Subclasses override this to supply the RecyclerView to page; it is read once, in the
        /// constructor, to build the pager.
        /// </summary>
        public virtual RecyclerView List => default;

        #endregion

        #region Optional views

        private ListPager Pager { get; set; }

        #endregion

        public int PageIndex => Pager.PageIndex;
        public int PagesCount
        {
            get { return Pager.PagesCount; }
            // Setting the count also rebuilds the dots around the current page.
            set
            {
                Pager.PagesCount = value;
                Dots.SetParams(value, PageIndex, Theme);
            }
        }

        public event EventHandler PageIndexChanged;

        public BasePagerView(Context context, int layoutResourceId, ThemeHelper theme, bool enablePaging) : base(context, layoutResourceId, theme)
        {
            _enablePaging = enablePaging;
            if (_enablePaging)
            {
                Pager = new ListPager(List);
                Pager.PageIndexChanged += OnPageIndexChanged;
            }
        }

        private void OnPageIndexChanged(object sender, EventArgs e)
        {
            Dots.Select(PageIndex);
            PageIndexChanged?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Unhooks and releases the pager; when paging was off there is nothing to release.
        /// </summary>
        public virtual void OnDestroyView()
        {
            if (Pager != null)
            {
                Pager.PageIndexChanged -= OnPageIndexChanged;
                Pager.OnDestroyView();
            }
        }
    }
}
