/*
 * A menu list of string titles with one selected entry, styled differently on tablets and phones.
 * The adapter keeps the list passed in and edits it in place, so HideScheduler and AddMinMax also
 * change the caller's list. A tap stores the row's position as the selection, rebinds all rows and
 * then tells parentDelegate which index was chosen; SetSelectedIndex does the same without the
 * callback.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Content;
using Android.Graphics;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Widget;
using AndroidX.RecyclerView.Widget;

namespace EvneRex
{
    public class ModalMenuAdapter : RecyclerView.Adapter
    {
        Context _context;
        bool _isTablet;
        List<string> _menuItems;
        /// <summary>
        /// Starts at 0, so the first item shows as selected until something else is chosen. It is
        /// not adjusted when items are removed.
        /// </summary>
        private int _selectedIndex;

        Android.Graphics.Color themeColor;
        Android.Graphics.Color textColor;
        Android.Graphics.Color selectedTextColor;
        private bool longNameFactor;
        private int parentSize;

        internal IHeatingModalMenuAdapter parentDelegate;

        public ModalMenuAdapter(Context context, ThemeHelper ThemeHelper, List<string> menuItems, int parentSize)
        {
            _isTablet = ScreenHelper.IsTablet;
            _context = context;
            _menuItems = menuItems;
            this.parentSize = parentSize;
            themeColor = new Android.Graphics.Color(ThemeHelper.GetThemeColor());
            textColor = new Android.Graphics.Color(ThemeHelper.GetTextColor());
            selectedTextColor = new Android.Graphics.Color(ThemeHelper.GetSelectedImageFilterColor());
        }

        public void HideScheduler()
        {
            // Removes the second entry whenever there are at least two; with one or none it only
            // refreshes.
            if (_menuItems.Count >= 2)
            {
                _menuItems.RemoveAt(1);
            }
            NotifyDataSetChanged();
        }

        public void AddMinMax()
        {
            // Adds the min/max entry only when exactly two items remain, so calling it again after
            // the add does nothing.
            if (_menuItems.Count() == 2)
            {
                _menuItems.Add(_context.GetString(Resource.String.min_max));
                NotifyDataSetChanged();
            }
        }

        public void AddLongNameFactor()
        {
            // Once set, it cannot be turned off; it widens phone rows in OnBindViewHolder.
            longNameFactor = true;
        }


        public void SetSelectedIndex(int index)
        {
            _selectedIndex = index;
            NotifyDataSetChanged();
        }

        public int GetSelectedIndex()
        {
            return _selectedIndex;
        }


        public override int ItemCount
        {
            get
            {
                return _menuItems.Count;
            }
        }

        public override void OnBindViewHolder(RecyclerView.ViewHolder holder, int position)
        {
            var title = _menuItems[position];
            HeatingMenuHolder viewHolder = holder as HeatingMenuHolder;

            // On phones with one to three items, each row gets a fixed share of parentSize after
            // setting aside 30 dp. Example: parentSize 1080 px at density 3 sets aside 90 px, so
            // rows are 990 / 3 = 330 px wide, or 396 px (four tenths) with the long-name factor.
            if (_menuItems.Count <= 3 && (_menuItems.Any() && !_isTablet))
            {
                var dp = (int)TypedValue.ApplyDimension(Android.Util.ComplexUnitType.Dip, 30, _context.Resources.DisplayMetrics);
                var size = (parentSize - dp) / 3;

                if (longNameFactor)
                {
                    size = (parentSize - dp) * 4 / 10;
                }

                viewHolder.Container.LayoutParameters.Width = size;
                viewHolder.Container.RequestLayout();
            }

            viewHolder.Title.Text = title.ToUpper();
            // The tag carries the bound position for OnContainerClick to read.
            viewHolder.Container.Tag = position;

            // Tablets mark the selection with a theme-coloured background and the selected text
            // colour; phones use theme-coloured text and a visible underline. Both branches also
            // set the unselected look, because holders are reused for other positions.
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
                    viewHolder.Container.SetBackgroundColor(Android.Graphics.Color.Transparent);
                }
                else
                {
                    viewHolder.Title.SetTextColor(textColor);
                    viewHolder.Line.Visibility = ViewStates.Gone;
                }
            }
        }

        public override RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
        {
            var resourceId = _isTablet ? Resource.Layout.TabletModalSchedulerMenuItem : Resource.Layout.ModalSchedulerMenuItem;
            View view = LayoutInflater.From(_context).Inflate(resourceId, parent, false);

            var holder = new HeatingMenuHolder(view);

            if (!_isTablet)
            {
                holder.Line.SetBackgroundColor(themeColor);
            }

			// OnContainerClick is a method group, so removing it before adding keeps at most one
			// subscription of it on this container.
			holder.Container.Click -= OnContainerClick;
            holder.Container.Click += OnContainerClick;
            var config = ScreenHelper.PopulateScreenSizingConfig(_context);

            holder.Title.SetTextSize(ComplexUnitType.Sp, config.MenuText);

            return holder;
        }

        void OnContainerClick(object sender, EventArgs e)
        {
            // Reads the position written in OnBindViewHolder, so the index matches the row's
            // current binding.
            var index = (int)(sender as View).Tag;
            SetSelectedIndex(index);
            parentDelegate?.OnMenuItemClicked(index);
        }

        class HeatingMenuHolder : RecyclerView.ViewHolder 
        {
            public View Container { get; private set; }
            public TextView Title { get; private set; }
            public View Line { get; private set; }

            public HeatingMenuHolder(View view) : base(view)
            {
                Container = view.FindViewById(Resource.Id.modalMenu);
                Title = view.FindViewById<TextView>(Resource.Id.textView);
                Title.SetAllCaps(true);
                Line = view.FindViewById(Resource.Id.line);
            }
        }
    }
}
