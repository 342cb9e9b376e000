/*
 * Feeds a horizontal RecyclerView with one named icon button per house mode action, using an icon
 * list supplied by the caller and paired with the actions by index. Rows share the cell width
 * minus the side margins, and each button keeps its row position in its Tag. A click selects that
 * row, rebinds every row and hands the raw action string to parentDelegate.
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

    public class HousemodusAdapter : RecyclerView.Adapter
    {
        Context _context;
        List<string> _houseActions;
        CellConfig _config;
        private List<int> _icons;
        /// <summary>
        /// -1 means no button is highlighted.
        /// </summary>
        private int _selectedValue = -1;
        private int margin, buttonSize;

        ThemeHelper ThemeHelper;

        public IHousemodusAdapter parentDelegate;

        public HousemodusAdapter(Activity context, List<string> houseActions, List<int> icons, ThemeHelper ThemeHelper)
        {
            this.ThemeHelper = ThemeHelper;

            _houseActions = houseActions;
            _context = context;
            // Must hold at least as many entries as houseActions, because OnBindViewHolder indexes
            // both lists by position.
            _icons = icons;
            _config = ScreenHelper.PopulateCellConfig(context);
            margin = ScreenHelper.GetButtonMargin(_config, _context, 4);
            buttonSize = ScreenHelper.GetNamedButtonSize(_config, _context);
        }

        public void SetSelectedValue(int value)
        {
            _selectedValue = value;
            NotifyDataSetChanged();
        }

        public override int ItemCount => _houseActions.Count;

        public override void OnBindViewHolder(RecyclerView.ViewHolder holder, int position)
        {
            var title = _houseActions[position];
            var icon = _icons[position];
            HousemodusHolder vh = holder as HousemodusHolder;

            try
            {
                // The resource name is the lowercased action. When no such resource exists,
                // GetString throws and the catch falls back to the raw action text.
                var localeId = _context.Resources.GetIdentifier(title.ToLower(), "string", _context.PackageName);
                var titleText = _context.Resources.GetString(localeId);

                vh.HouseButton.SetParams(titleText, ThemeHelper, icon, false, _selectedValue == position);
            }
            catch (System.Exception)
            {
                vh.HouseButton.SetParams(title, ThemeHelper, icon, false, _selectedValue == position);
            }

            vh.HouseButton.SetSize(buttonSize);
            // Reset on every bind because holders are recycled; the click handler reads it back as
            // the position.
            vh.HouseButton.Button.Tag = position;
        }

        public override RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
        {
            var vh = new HousemodusHolder(LayoutInflater.From(_context).Inflate(Resource.Layout.housemodus_view_row, parent, false));

            // Removing before adding keeps a single handler on the button; on a freshly inflated
            // holder the removal does nothing.
            vh.HouseButton.Button.Click -= OnHouseModusButtonClick;
            vh.HouseButton.Button.Click += OnHouseModusButtonClick;

            // Example: width 1080, margin 24 and four actions give (1080 - 48) / 4 = 258 px per
            // item, with integer division.
            int itemWidth = (_config.Width - 2 * margin) / _houseActions.Count;
            vh.Container.LayoutParameters.Width = itemWidth;
            vh.Container.RequestLayout();

            return vh;
        }

        void OnHouseModusButtonClick(object sender, EventArgs e)
        {
            var position = (int)((VerticalButtonView)sender).Tag;
            // Highlights the pressed button at once, before parentDelegate sends any command.
            SetSelectedValue(position);
            var title = _houseActions[position];
            parentDelegate?.OnHousemodusClick(title);
        }


        private class HousemodusHolder : RecyclerView.ViewHolder
        {
            public View Container { get; private set; }
            public NamedVerticalButtonView HouseButton { get; private set; }

            public HousemodusHolder(View view) : base(view)
            {
                Container = view.FindViewById(Resource.Id.container);
                HouseButton = view.FindViewById<NamedVerticalButtonView>(Resource.Id.housemodusButton);
            }
        }
    }
}
