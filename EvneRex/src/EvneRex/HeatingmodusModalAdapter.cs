/*
 * Binds one row per heating zone in the heating mode modal: zone name, setpoint adjustment, wished
 * and actual temperature, and a fire or ice icon for the heat relay. Theme colours are read once
 * in the constructor and applied on every bind, while text sizes are set once per created holder.
 * Tapping a row hands that row's HeatingHouseGroup to parentDelegate, which HeatingmodusModalView
 * sets to itself. Rows are redrawn only when the owner calls NotifyDataSetChanged.
 */
using System;
using System.Collections.Generic;
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.Util;
using Android.Views;
using Android.Widget;
using AndroidX.RecyclerView.Widget;
using EvneRex.Adapters;
using EvneRex.Interfaces;
using EvneRex.Views;
using Veltelio;

namespace EvneRex
{
    public class HeatingmodusModalAdapter : RecyclerView.Adapter
    {
        Activity _context;
        List<HeatingHouseGroup> _heatingHouseGroups;
        MultiplexingControllerClientManager _client;

        Color themeColor;
        Color textColor;
        internal IHeatingmodusModalAdapter parentDelegate;
        
        public HeatingmodusModalAdapter(Activity context, MultiplexingControllerClientManager client, List<HeatingHouseGroup> heatingHouseGroups, ThemeHelper ThemeHelper)
        {
            this._heatingHouseGroups = heatingHouseGroups;
            this._client = client;
            this._context = context;

            this.themeColor = new Color(ThemeHelper.GetThemeColor());
            this.textColor = new Color(ThemeHelper.GetTextColor());
        }

        public override int ItemCount => _heatingHouseGroups.Count;

        public override void OnBindViewHolder(RecyclerView.ViewHolder holder, int position)
        {
            var group = _heatingHouseGroups[position];
            var viewHolder = holder as HeatingmodusHolder;

            viewHolder.Zone.Text = group.Name;

            // A missing thermostat counts as no adjustment.
            var adjustment = group.Thermostat?.AdjustmentTemperature ?? 0;
            var prefix = "";
            if (adjustment > 0)
            {
                prefix = "+";
            }

            // Shows a signed value in brackets, e.g. 1.5 gives "(+1.5)" and -1 gives "(-1)", the
            // minus coming from ToString; zero clears the text.
            if (adjustment != 0)
            {
                viewHolder.Adjustment.Text = "(" + prefix + adjustment.ToString() + ")";
            }
            else
            {
                viewHolder.Adjustment.Text = "";
            }
            
            // For KNX thermostats the wished value comes from SetRxTemperature, otherwise from
            // TargetTemperature; it is rounded to 0.5 steps and shown with one decimal.
            viewHolder.Wished.Text = prepareTemperatureText(Utils.GetRoundedBy05(group.Thermostat?.IsKnxType ?? false ? group.Thermostat?.SetRxTemperature : group.Thermostat?.TargetTemperature), "0.0");
            // Actual temperature is rounded to 0.1 and printed with default formatting, since no
            // format is passed.
            viewHolder.Actual.Text = prepareTemperatureText(Utils.GetRoundedBy01(group.Thermostat?.Temperature), null);
            // The fire icon shows only when the relay state equals On; any other state, or a zone
            // without a relay, shows the ice icon.
            viewHolder.Status.SetImageResource(group.HeatRelay?.State == (int)HeatRelay.ValueEnum.On ? Resource.Drawable.icons8_fire_sign_96 : Resource.Drawable.icons8_ice_cold_96);
            // Read back in the click handler to find this row's group.
            viewHolder.Container.Tag = position;
            viewHolder.Zone.SetTextColor(textColor);
            viewHolder.Wished.SetTextColor(textColor);
            viewHolder.Adjustment.SetTextColor(textColor);
            viewHolder.Actual.SetTextColor(textColor);
            viewHolder.Settings.SetColorFilter(themeColor);
            viewHolder.Status.SetColorFilter(themeColor);
        }

        public override RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
        {
            var itemView = LayoutInflater.From(_context).Inflate(Resource.Layout.modal_heating_item, parent, false);
            var viewHolder = new HeatingmodusHolder(itemView);
            viewHolder.Container.Click += (sender, e) => 
            {
                // The tag written in OnBindViewHolder gives the current position, so a recycled
                // holder reports the row it shows now.
                var position = (int) (sender as View).Tag;
                parentDelegate?.ExpandHeatingModalFromHeatingmodus(_heatingHouseGroups[position]);
            };

            // Sizes depend only on the screen, so they are set once per holder rather than on each
            // bind.
            ScreenSizingConfig screenSizingConfig = ScreenHelper.PopulateScreenSizingConfig(_context);
            viewHolder.Zone.SetTextSize(ComplexUnitType.Sp, screenSizingConfig.Body);
            viewHolder.Wished.SetTextSize(ComplexUnitType.Sp, screenSizingConfig.Body);
            viewHolder.Actual.SetTextSize(ComplexUnitType.Sp, screenSizingConfig.Body);
            viewHolder.Adjustment.SetTextSize(ComplexUnitType.Sp, screenSizingConfig.Footnote);

            return viewHolder;
        }

        private string prepareTemperatureText(double temperature, string format)
        {
            // NaN prints "--"; a non-empty format prints one decimal, e.g. 21.5 gives "21.5°C",
            // and a null or empty format uses plain ToString, e.g. "21.37°C".
            return (Double.IsNaN(temperature) ? "--" : (String.IsNullOrEmpty(format) ? temperature.ToString() : temperature.ToString("0.0"))) + "°C";
        }

        class HeatingmodusHolder : RecyclerView.ViewHolder
        {
            public ImageView Status { get; private set; }
            public TextView Zone { get; private set; }
            public TextView Wished { get; private set; }
            public TextView Adjustment { get; private set; }
            public TextView Actual { get; private set; }
            public ImageView Settings { get; private set; }
            public View Container { get; private set; }

            public HeatingmodusHolder(View view) : base(view)
            {
                Status = view.FindViewById<ImageView>(Resource.Id.status);
                Zone = view.FindViewById<TextView>(Resource.Id.zone);
                Wished = view.FindViewById<TextView>(Resource.Id.wished);
                Adjustment = view.FindViewById<TextView>(Resource.Id.adjustment);
                Actual = view.FindViewById<TextView>(Resource.Id.actual);
                Settings = view.FindViewById<ImageView>(Resource.Id.settings);
                Container = view.FindViewById(Resource.Id.container_heating_item);
            }
        }
    }
}
