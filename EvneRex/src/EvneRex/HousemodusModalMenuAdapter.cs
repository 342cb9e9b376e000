/*
 * Shows a fixed four-entry mode menu (manual, presence, holiday, no action) loaded from string
 * resources. Clicking an entry stores its position as the selected index, rebinds every row, and
 * then notifies parentDelegate. Tablets mark the selected entry by filling its container with the
 * theme color, while phones color the title and show an underline. On phones each entry's width is
 * a quarter of the RecyclerView's measured width, which is captured in OnAttachedToRecyclerView.
 */
#pragma warning disable CS0618
using System.Collections.Generic;
using Android.Content;
using Android.Graphics;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Widget;
using AndroidX.RecyclerView.Widget;

namespace EvneRex
{
    /// <summary>
    /// This Adapter handles housemodus menu list.
    /// </summary>
    public class HousemodusModalMenuAdapter : RecyclerView.Adapter
    {
        #region Variables
        /// <summary>
        /// Private Content related variables.
        /// </summary>
        private Context _context;
        private bool _isTablet;
        private List<string> _menuItems;
        /// <summary>
        /// Stays null until the adapter is attached, and binding skips the width sizing while it is
        /// null.
        /// </summary>
        private RecyclerView mRecyclerView;
        /// <summary>
        /// Defaults to 0, so the first entry is shown as selected until another index is set.
        /// </summary>
        private int _selectedIndex;
        private Color themeColor;
        private Color textColor;
        private Color selectedTextColor;
        #endregion Variables

        #region Delegate
        // Parent Setup
        internal IHousemodusModalMenuAdapter parentDelegate;
        #endregion Delegate

        #region Setup

        /// <summary>
        /// Class Constructer.
        /// </summary>
        /// <param name="context"></param>
        public HousemodusModalMenuAdapter(Context context, ThemeHelper ThemeHelper)
        {
            _isTablet = ScreenHelper.IsTablet;
            _context = context;
            _menuItems = new List<string>
            {
                context.GetString(Resource.String.Button_Manual),
                context.GetString(Resource.String.Button_Presence),
                context.GetString(Resource.String.Button_Holiday),
                context.GetString(Resource.String.Button_No_Action)
            };

            themeColor = new Color(ThemeHelper.GetThemeColor());
            textColor = new Color(ThemeHelper.GetTextColor());
            selectedTextColor = new Color(ThemeHelper.GetSelectedImageFilterColor());
        }

        /// <summary>
        /// Returns recyclerview to the class.
        /// </summary>
        /// <param name="recyclerView"></param>
        public override void OnAttachedToRecyclerView(RecyclerView recyclerView)
        {
            base.OnAttachedToRecyclerView(recyclerView);
            // Kept so binding can size entries from the list's measured width.
            mRecyclerView = recyclerView;
        }

        #endregion Setup

        #region Adapter Overrides

        /// <summary>
        /// Sets the value in the adapter and notifies UI.
        /// </summary>
        /// <param name="index"></param>
        public void SetSelectedIndex(int index)
        {
            _selectedIndex = index;
            NotifyDataSetChanged();
        }

        /// <summary>
        /// Returns menu items count.
        /// </summary>
        public override int ItemCount => _menuItems.Count;

        /// <summary>
        /// Binds menu ui to menu items.
        /// </summary>
        /// <param name="holder"></param>
        /// <param name="position"></param>
        public override void OnBindViewHolder(RecyclerView.ViewHolder holder, int position)
        {
            var text = _menuItems[position];
            var viewHolder = holder as HousemodusMenuHolder;
            // Applies to phones with between one and four entries. For example, a measured width
            // of 1080 px gives each entry 270 px; if the list has not been measured yet, the width
            // is 0.
            if (_menuItems.Count <= 4 && _menuItems.Count > 0 && mRecyclerView != null && !_isTablet)
            {
                var itemWidth = mRecyclerView.MeasuredWidth / 4;
                viewHolder.Container.LayoutParameters.Width = itemWidth;
                viewHolder.Container.RequestLayout();
            }

            viewHolder.Title.Text = text;
            viewHolder.Container.Tag = position;

            // Both branches set the title color and the marker state, because recycled holders
            // keep whatever styling their previous row left behind.
            if (_selectedIndex == position)
            {
                if (_isTablet)
                {
                    viewHolder.Title.SetTextColor(selectedTextColor);
                    viewHolder.Container.SetBackgroundColor(themeColor);
                }
                else
                {
                    viewHolder.Title.SetTextColor(themeColor);
                    viewHolder.Line.Visibility = ViewStates.Visible;
                }
            }
            else
            {
                if (_isTablet)
                {
                    viewHolder.Title.SetTextColor(themeColor);
                    // Clearing to transparent removes the theme fill a recycled tablet container
                    // may still carry from being selected.
                    viewHolder.Container.SetBackgroundColor(Color.Transparent);
                }
                else
                {
                    viewHolder.Title.SetTextColor(textColor);
                    viewHolder.Line.Visibility = ViewStates.Gone;
                }
            }
        }

        /// <summary>
        /// Create new object view holder to cache object settings.
        /// </summary>
        /// <param name="parent"></param>
        /// <param name="viewType"></param>
        /// <returns></returns>
        public override RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
        {
            // Tablets and phones use separate layouts, and only the phone layout's Line view is
            // used here.
            var resId = _isTablet ? Resource.Layout.housemodus_modus_tablet_menu_item : Resource.Layout.housemodus_modus_menu_item;
            var view = LayoutInflater.From(_context).Inflate(resId, parent, false);
            var viewHolder = new HousemodusMenuHolder(view);
            if (!_isTablet)
            {
                // The underline color never changes, so it is set once at creation; binding only
                // toggles its visibility.
                viewHolder.Line.SetBackgroundColor(themeColor);
            }

            // Removing before adding keeps at most one click subscription on each container.
            viewHolder.Container.Click -= OnContainerClick;
            viewHolder.Container.Click += OnContainerClick;
            var screen = ScreenHelper.PopulateScreenSizingConfig(_context);
            viewHolder.Title.SetTextSize(ComplexUnitType.Sp, screen.MenuText);
            return viewHolder;
        }

        private void OnContainerClick(object sender, System.EventArgs e)
        {
            var container = sender as View;
            // The position comes from the tag written during binding.
            var position = (int)container.Tag;
            // The selection and rebind happen before the parent is notified, so the highlight
            // updates even when no delegate is set.
            SetSelectedIndex(position);
            parentDelegate?.OnMenuItemClicked(position);
        }

        /// <summary>
        /// Private sub class to cache the view.
        /// </summary>
        private class HousemodusMenuHolder : RecyclerView.ViewHolder
        {
            public View Container { get; private set; }

            public TextView Title { get; private set; }

            public View Line { get; private set; }

            public HousemodusMenuHolder(View view) : base(view)
            {
                Container = view.FindViewById(Resource.Id.mainContainer);
                Title = view.FindViewById<TextView>(Resource.Id.tvContent);
                // Titles are shown in capitals whatever the case of the resource strings.
                Title.SetAllCaps(true);
                Line = view.FindViewById(Resource.Id.line);
            }
        }

        #endregion Adapter Overrides
    }
}
