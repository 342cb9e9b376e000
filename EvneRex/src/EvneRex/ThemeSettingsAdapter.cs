/*
 * Shows the five theme choices in a RecyclerView. The names and icons are parallel lists, and
 * their order must match the positions that ThemeSettingsView maps to ThemeColor values. Each row
 * stores its position in its container's Tag. A tap records that position as selected and passes
 * it to parentDelegate. The rows are redrawn only when SetThemeHelper calls NotifyDataSetChanged.
 * In ThemeSettingsView, that happens through OnThemeSelected and SetTheme. Until then, a recorded
 * selection is not visible on screen.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using Android.Content;
using Android.Content.Res;
using Android.Graphics;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Widget;
using AndroidX.RecyclerView.Widget;
using EvneRex.Interfaces;

namespace EvneRex
{
    public class ThemeSettingsAdapter: RecyclerView.Adapter
    {
        Context _context;
        List<string> names;
        List<int> _icons;
        /// <summary>
        /// This is read once at construction, so every holder in this adapter gets the same layout
        /// branch.
        /// </summary>
        bool _isTablet;
        /// <summary>
        /// A value of -1 means no row is marked. SetParams in ThemeSettingsView replaces it with
        /// the saved theme's position.
        /// </summary>
        private int _selectedValue = -1;
        private Color textColor;
        private Color themeColor;
        internal IThemeSettingsAdapter parentDelegate;

        public ThemeSettingsAdapter(Context context, ThemeHelper ThemeHelper)
        {

            _isTablet = ScreenHelper.IsTablet;
            _context = context;
            names = new List<string>{
                context.GetString(Resource.String.themeBlue),
                context.GetString(Resource.String.themeOrangeYellow),
                context.GetString(Resource.String.themeGreenLight),
                context.GetString(Resource.String.themePink),
                context.GetString(Resource.String.themeDark),
            };
            
            _icons = new List<int>{
                Resource.Drawable.ic_blue_theme,
                Resource.Drawable.ic_orange_theme,
                Resource.Drawable.ic_green_theme,
                Resource.Drawable.ic_pink_theme,
                Resource.Drawable.ic_dark_theme
            };

            textColor = new Color(ThemeHelper.GetTextColor());
            themeColor = new Color(ThemeHelper.GetThemeColor());
        }

        /// <summary>
        /// This swaps in the colors of a theme that may only be previewed, then rebinds all rows so
        /// the indicators and names are repainted.
        /// </summary>
        public void SetThemeHelper(ThemeHelper themeHelper)
        {
            textColor = new Color(themeHelper.GetTextColor());
            themeColor = new Color(themeHelper.GetThemeColor());
            NotifyDataSetChanged();
        }

        /// <summary>
        /// The view is not refreshed here. The caller must trigger a rebind, for example through
        /// SetThemeHelper.
        /// </summary>
        public void SetSelectedValue(int value)
        {
            this._selectedValue = value;
        }

        public override int ItemCount => names.Count;

        public override void OnBindViewHolder(RecyclerView.ViewHolder holder, [GeneratedEnum] int position)
        {
            var name = names[position];
            var icon = _icons[position];


            var castedHolder = holder as ThemeSelectionHolder;

            // Phones hide the theme preview image. Tablets show the icon for the row.
            if (!_isTablet)
            {
                castedHolder.ThemeScreen.Visibility = ViewStates.Gone;
            }
            else
            {
                castedHolder.ThemeScreen.SetImageResource(icon);
            }

            // The empty dot is set first because holders are recycled, which clears a filled dot
            // left from another row.
            castedHolder.Indicator.SetImageResource(Resource.Drawable.ic_indicator_dot);

            if (position == _selectedValue)
                castedHolder.Indicator.SetImageResource(Resource.Drawable.ic_indicator_dot_filled);
          

            castedHolder.ThemeName.Text = name;
            castedHolder.ThemeName.SetTextColor(textColor);

            // The filter tints the dot in the current theme color, whether it is empty or filled.
            castedHolder.Indicator.SetColorFilter(themeColor);

            castedHolder.Container.Tag = position;
        }

        public override RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
        {
            var itemView = LayoutInflater.From(_context).Inflate(Resource.Layout.theme_picker_view_layout, parent, false);
            var tileHolder = new ThemeSelectionHolder(itemView);

            // The position is read from the Tag, not captured, because a holder can be rebound to
            // a different row.
            tileHolder.Container.Click += (sender, e) =>
            {
                var position = (int)((View)sender).Tag;
                SetSelectedValue(position);
                parentDelegate?.OnThemeSelected(position);
            };

            // The size depends only on the screen, so it is applied once when the holder is
            // created.
            var sizingConfig = ScreenHelper.PopulateScreenSizingConfig(_context);
            tileHolder.ThemeName.SetTextSize(ComplexUnitType.Sp, sizingConfig.Body);

            return tileHolder;
        }

        private class ThemeSelectionHolder: RecyclerView.ViewHolder
        {
            public ImageView ThemeScreen { get; private set; }
            public ImageView Indicator { get; private set; }
            public TextView ThemeName { get; private set; }
            public View Container { get; private set; }

            public ThemeSelectionHolder(View view) : base(view)
            {
                Container = view.FindViewById(Resource.Id.container);
                ThemeScreen = view.FindViewById<ImageView>(Resource.Id.theme_screen_image);
                Indicator = view.FindViewById<ImageView>(Resource.Id.indicator);
                ThemeName = view.FindViewById<TextView>(Resource.Id.theme_title);
            }
        }
    }
}
