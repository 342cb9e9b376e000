/*
 * A fixed three-row list of temperature sliders for the comfort, saving and frost-protection
 * settings. The slider holds temperatures as integers in half-degree steps. To set the progress, a
 * value is doubled and the minimum is subtracted; to read it back, the minimum is added to the
 * progress and the result is halved. Each row updates its own label while dragging and, when the
 * drag ends, reports the row position and final temperature to parentDelegate. The adapter itself
 * never writes into the settings object.
 */
using System;
using Android.Content;
using Android.Graphics;
using Android.Util;
using Android.Views;
using Android.Widget;
using AndroidX.Core.Content;
using AndroidX.RecyclerView.Widget;
using Veltelio;
using Android.Graphics.Drawables;
using static Android.Widget.SeekBar;
using Android.Runtime;
using Android.OS;

namespace EvneRex
{
    public class HeatingModalSettingsAdapter : RecyclerView.Adapter
    {
        Android.App.Activity _context;
        ThermostatModusSettings _thermostatModusSettings;
        Veltelio.Thermostat _thermostat;
        bool _isTable;

        Android.Graphics.Color textColor;
        Android.Graphics.Color themeColor;
        /// <summary>
        /// Bounds are in half degrees, so the defaults 10 and 60 mean 5 °C to 30 °C. The
        /// constructor replaces them from the thermostat when its limits are non-zero.
        /// </summary>
        private int MIN_SLIDER_VALUE = 10;
        private int MAX_SLIDER_VALUE = 60;

        public IHeatingModalSettingsAdapter parentDelegate;

        public HeatingModalSettingsAdapter(Android.App.Activity context, ThermostatModusSettings thermostatModusSettings, ThemeHelper ThemeHelper, Veltelio.Thermostat thermostat)
        {
            _thermostatModusSettings = thermostatModusSettings;
            _thermostat = thermostat;

            if (thermostat.MinTemperature != 0)
            {
                // The cast applies before the doubling, so the fraction of the limit is dropped: a
                // minimum of 7.5 becomes 7, giving 14.
                MIN_SLIDER_VALUE = (int)thermostat.MinTemperature * 2;
            }

            if (thermostat.MaxTemperature != 0)
            {
                MAX_SLIDER_VALUE = (int)thermostat.MaxTemperature * 2;
            }

            _context = context;
            _isTable = ScreenHelper.IsTablet;
            textColor = new Android.Graphics.Color(ThemeHelper.GetTextColor());
            themeColor = new Android.Graphics.Color(ThemeHelper.GetThemeColor());
        }

        public override int ItemCount
        {
            get
            {
                // Always three rows, one per setting; positions 0, 1 and 2 are the only ones
                // OnBindViewHolder fills.
                return 3;
            }
        }

        public override void OnBindViewHolder(RecyclerView.ViewHolder holder, int position)
        {
            var viewHolder = holder as SettingsHolder;
            double value = MIN_SLIDER_VALUE / 2;
            var title = "";

            if (position == 0)
            {
                // A missing setting is shown as 5 °C.
                value = _thermostatModusSettings.ComfortTemperature ?? 5;
                title = _context.GetString(Resource.String.comfort);
            }
            else if (position == 1)
            {
                value = _thermostatModusSettings.SavingTemperature ?? 5;
                title = _context.GetString(Resource.String.saving);
            }
            else if (position == 2)
            {
                value = _thermostatModusSettings.FrostProtectionTemperature ?? 5;
                title = _context.GetString(Resource.String.freeze_protection);
            }


            // Worked example with the default minimum of 10: a comfort setting of 21.5 doubles to
            // 43, the label reads 21.5°C and the progress becomes 43 - 10 = 33.
            value = value * 2;
            viewHolder.Title.Text = title;
            viewHolder.Percentage.Text = ConvertTemperature((int)value).ToString("0.0") + "°C";
            viewHolder.Slider.Progress = (int)value - MIN_SLIDER_VALUE;
            // The position is stored on the slider so the stop-tracking handler, attached once per
            // holder, can tell which setting the reused row currently shows.
            viewHolder.Slider.Tag = position;

            viewHolder.Title.SetTextColor(textColor);
            viewHolder.Percentage.SetTextColor(textColor);
        }

        public override RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
        {
            var resourceId = _isTable ? Resource.Layout.TabletModalHeatingSettingsItem : Resource.Layout.ModalHeatingSettingsItem;

            var view = LayoutInflater.From(_context).Inflate(resourceId, parent, false);

            var holder = new SettingsHolder(view);

            EventHandler<ProgressChangedEventArgs> progress = (sender, e) =>
            {
                var slider = sender as SeekBar;
                // Updates only the label while dragging: progress 33 plus the minimum 10 is 43,
                // shown as 21.5°C.
                var value = ConvertTemperature(slider.Progress + MIN_SLIDER_VALUE);
                holder.Percentage.Text = value.ToString("0.0") + "°C";
            };

            EventHandler<StopTrackingTouchEventArgs> stopped = (sender, e) =>
            {
                var tag = (int)(sender as SeekBar).Tag;
                var slider = sender as SeekBar;
                var value = ConvertTemperature(slider.Progress + MIN_SLIDER_VALUE);
                // Reports the row position and the temperature in degrees, not in slider units.
                parentDelegate?.StopTrackingTouch(tag, value);
            };

            EventHandler<StartTrackingTouchEventArgs> started = (sender, e) =>
            {
                parentDelegate?.StartTrackingTouch();
            };

            holder.Slider.ProgressChanged -= progress;
            holder.Slider.ProgressChanged += progress;
            holder.Slider.StopTrackingTouch -= stopped;
            holder.Slider.StopTrackingTouch += stopped;
            holder.Slider.StartTrackingTouch -= started;
            holder.Slider.StartTrackingTouch += started;

            // The range is in slider units; with the defaults the slider runs from 0 to 50, which
            // is 51 half-degree steps.
            holder.Slider.Max = MAX_SLIDER_VALUE - MIN_SLIDER_VALUE;
            Drawable thumb = ContextCompat.GetDrawable(_context, Resource.Drawable.thermo_handler);
            // SrcIn tints the thumb with the theme colour while keeping only the drawable's shape.
            thumb.SetColorFilter(new PorterDuffColorFilter(themeColor, PorterDuff.Mode.SrcIn));
            holder.Slider.SetThumb(thumb);
            var config = ScreenHelper.PopulateScreenSizingConfig(_context);

            holder.Title.SetTextSize(ComplexUnitType.Sp, config.Body);
            holder.Percentage.SetTextSize(ComplexUnitType.Sp, config.Body);

            return holder;
        }

        double ConvertTemperature(int value)
        {
            return (double)value / 2;
        }

        class SettingsHolder : RecyclerView.ViewHolder
        {
            public TextView Title { get; private set; }
            public TextView Percentage { get; private set; }
            public SeekBar Slider { get; private set; }

            public SettingsHolder(View view) : base(view)
            {
                Title = view.FindViewById<TextView>(Resource.Id.title);
                Percentage = view.FindViewById<TextView>(Resource.Id.percent);
                Slider = view.FindViewById<SeekBar>(Resource.Id.control);
            }
        }
    }
}
