/*
 * Feeds a horizontal RecyclerView with one named icon button per heating action string, and
 * highlights at most one of them as selected. Each row gets a fixed width that shares the screen
 * cell width, and each bind stores the row's position in its button's Tag. A click on a button
 * selects that position and rebinds every row. It then passes the raw action string to
 * parentDelegate, which decides what command to send.
 */
using System;
using System.Collections.Generic;
using Android.App;
using Android.Content;
using Android.Content.Res;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using AndroidX.RecyclerView.Widget;
using Java.Lang;
using EvneRex.Interfaces;
using EvneRex.Views;

namespace EvneRex
{

    public class HeatingAdapter : RecyclerView.Adapter
    {
        Context _context;
        List<string> _heatingActions;
        List<int> _icons;
        /// <summary>
        /// -1 means no row is highlighted, because no bound position ever equals it.
        /// </summary>
        private int _selectedValue = -1;
        private int margin, buttonSize;
        CellConfig _config;
        RecyclerView mRecyclerView;
        ThemeHelper ThemeHelper;

        public IHeatingAdapter parentDelegate;

        public HeatingAdapter(Activity context, List<string> heatingActions, ThemeHelper ThemeHelper)
        {
            this.ThemeHelper = ThemeHelper;
            _heatingActions = heatingActions;
            _context = context;
            // Icons are paired with actions by index: action 0 gets the snowflake, action 1 the
            // leaf and action 2 the recycle drawable.
            _icons = new List<int>() { Resource.Drawable.snowflake, Resource.Drawable.leaf, Resource.Drawable.recycle };
            _config = ScreenHelper.PopulateCellConfig(context);
            margin = ScreenHelper.GetButtonMargin(_config, _context, 3);
            buttonSize = ScreenHelper.GetNamedButtonSize(_config, _context);
        }

        public void SetSelectedValue(int value)
        {
            _selectedValue = value;
            // Rebinding every row is what clears the old highlight and draws the new one; only the
            // stored index changes before this.
            NotifyDataSetChanged();
        }

        public override void OnAttachedToRecyclerView(RecyclerView recyclerView)
        {
            base.OnAttachedToRecyclerView(recyclerView);
            mRecyclerView = recyclerView;
        }

        public override int ItemCount => _heatingActions.Count;

        public override void OnBindViewHolder(RecyclerView.ViewHolder holder, int position)
        {
            var title = _heatingActions[position];
            var icon = _icons[position];
            HeatingHolder vh = holder as HeatingHolder;

            try
            {
                // Looks up a string resource named after the lowercased action, e.g. "Comfort"
                // becomes "comfort". GetIdentifier returns 0 when there is no such resource,
                // GetString then throws, and the catch shows the raw action text instead.
                var localeId = _context.Resources.GetIdentifier(title.ToLower(), "string", _context.PackageName);
                var titleText = _context.Resources.GetString(localeId);

                vh.HeatingButton.SetParams(titleText, ThemeHelper, icon, false, _selectedValue == position);
            }
            catch (System.Exception)
            {
                vh.HeatingButton.SetParams(title, ThemeHelper, icon, false, _selectedValue == position);
            }

            vh.HeatingButton.SetSize(buttonSize);
            // Tag is reset on every bind because holders are recycled; the click handler reads it
            // to know which action was pressed.
            vh.HeatingButton.Button.Tag = position; 
        }

        public override RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
        {
            var vh = new HeatingHolder(LayoutInflater.From(_context).Inflate(Resource.Layout.heating_view_row, parent, false));
            // Subscribed once per holder at creation rather than on bind, so a recycled holder
            // never collects a second handler.
            vh.HeatingButton.Button.Click += OnHeatingButtonClick;

            // Splits the cell width, minus both side margins, evenly using integer division: width
            // 1080, margin 30 and three actions give (1080 - 60) / 3 = 340 px per item.
            int itemWidth = (_config.Width - 2 * margin) / _heatingActions.Count;
            vh.Container.LayoutParameters.Width = itemWidth;
            vh.Container.RequestLayout();
            return vh;
        }

        void OnHeatingButtonClick(object sender, EventArgs e)
        {
            // The sender is the inner button whose Tag was set in OnBindViewHolder.
            var position = (int)((VerticalButtonView)sender).Tag;
            SetSelectedValue(position);
            var title = _heatingActions[position];
            parentDelegate?.OnHeatingClick(title);
        }

        private class HeatingHolder : RecyclerView.ViewHolder
        {
            public View Container { get; private set; }
            public NamedVerticalButtonView HeatingButton { get; private set; }

            public HeatingHolder(View view) : base(view)
            {
                Container = view.FindViewById(Resource.Id.container);
                HeatingButton = view.FindViewById<NamedVerticalButtonView>(Resource.Id.heatingButton);
            }
        }
    }
}
