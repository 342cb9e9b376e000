/*
 * Shows the house heating modes as a horizontal row of equal-width buttons, each with an icon
 * chosen by position and a label taken from string resources when one matches. The hosting view
 * creates it, sets parentDelegate and calls SetSelectedValue when the mode changes. A button tap
 * highlights that position locally and reports the untranslated action string to parentDelegate.
 * The RecyclerView captured on attach supplies the width that OnCreateViewHolder divides among the
 * buttons.
 */
using System;
using System.Collections.Generic;
using Android.Content;
using Android.Views;
using AndroidX.RecyclerView.Widget;
using EvneRex.Adapters;
using EvneRex.Interfaces;
using EvneRex.Views;

namespace EvneRex
{
    public class HeatingmodusAdapter : RecyclerView.Adapter
    {
        Context _context;
        List<string> _heatingActions;
        List<int> _icons;
        /// <summary>
        /// Position of the highlighted button; -1 highlights none.
        /// </summary>
        int _selectedValue = -1;
        int margin;
        int buttonSize;
        RecyclerView mRecyclerView;

        ThemeHelper ThemeHelper;
        public IHeatingAdapter parentDelegate;

        public HeatingmodusAdapter(Android.App.Activity context, List<string> heatingActions, ThemeHelper ThemeHelper)
        {
            this.ThemeHelper = ThemeHelper;

            this._heatingActions = heatingActions;
            this._context = context;

            // Icons are matched to actions by position, so the first three actions get the
            // comfort, saving and frost protection icons in that order.
            this._icons = new List<int>() { 
                Resource.Drawable.icon_heating_schemes_comfort,
                Resource.Drawable.icon_heating_schemes_saving,
                Resource.Drawable.icon_heating_schemes_frostprotect,
            };

            var cellConfig = ScreenHelper.PopulateCellConfig(context);
            this.buttonSize = ScreenHelper.GetNamedButtonSize(cellConfig, _context);
            this.margin = ScreenHelper.GetButtonMargin(cellConfig, this._context, 3);
        }

        public void SetSelectedValue(int value)
        {
            _selectedValue = value;
            // Rebinds every row so the old highlight is cleared and the new one drawn.
            NotifyDataSetChanged();
        }

        public override void OnAttachedToRecyclerView(RecyclerView recyclerView)
        {
            base.OnAttachedToRecyclerView(recyclerView);
            // Kept so OnCreateViewHolder can read the list's measured width; attachment happens
            // before any holder is created.
            this.mRecyclerView = recyclerView;
        }

        public override int ItemCount => _heatingActions.Count;

        public override void OnBindViewHolder(RecyclerView.ViewHolder holder, int position)
        {
            string action = _heatingActions[position];
            int icon = _icons[position];
            var viewHolder = holder as HeatingmodusHolder;

            try
            {
                // The lowercased action names a string resource; GetIdentifier returns 0 when none
                // exists, GetString then throws, and the catch shows the raw action instead.
                var resourceId = this._context.Resources.GetIdentifier(action.ToLower(), "string", this._context.PackageName);
                var translatedAction = this._context.Resources.GetString(resourceId);
                viewHolder.HeatingButton.SetParams(translatedAction, this.ThemeHelper, icon, false, _selectedValue == position);
            }
            catch (Exception)
            {
                viewHolder.HeatingButton.SetParams(action, this.ThemeHelper, icon, false, _selectedValue == position);
            }

            viewHolder.HeatingButton.SetSize(buttonSize);
            // Stores the position so OnHeatingButtonClick can read it back.
            viewHolder.HeatingButton.Button.Tag = position;
        }

        public override RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
        {
            var itemView = LayoutInflater.From(this._context).Inflate(Resource.Layout.component_heating_mode_item, parent, false);
            var viewHolder = new HeatingmodusHolder(itemView);
            viewHolder.HeatingButton.Button.Click += OnHeatingButtonClick;
            // Splits the width left after both side margins equally, e.g. 1000 px, margin 20 and
            // three actions give 320 px per button. Not reached with zero actions, since an empty
            // list creates no holders.
            var buttonWidth = (this.mRecyclerView.MeasuredWidth - margin * 2) / _heatingActions.Count;
            viewHolder.Container.LayoutParameters.Width = buttonWidth;
            viewHolder.Container.RequestLayout();
            return viewHolder;
        }

        void OnHeatingButtonClick(object sender, EventArgs e)
        {
            var position = (int)((VerticalButtonView)sender).Tag;
            SetSelectedValue(position);
            var title = _heatingActions[position];
            // Passes the raw action, not the translated label, so the receiver can match on fixed
            // names.
            parentDelegate?.OnHeatingClick(title);
        }

        class HeatingmodusHolder : RecyclerView.ViewHolder
        {
            public View Container { get; private set; }
            public NamedVerticalButtonView HeatingButton { get; private set; }

            public HeatingmodusHolder(View view) : base(view)
            {
                Container = view.FindViewById(Resource.Id.container_heating_item);
                HeatingButton = view.FindViewById<NamedVerticalButtonView>(Resource.Id.heating_button);
            }
        }
    }
}
