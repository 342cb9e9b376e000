/*
 * Feeds a RecyclerView with forecast pages built entirely in code. OnCreateViewHolder assembles a
 * cell-wide vertical page holding a time line, the forecast view and a sunrise and sunset row, and
 * OnBindViewHolder fills that page from the forecast at its position. UpdateSunrise and
 * UpdateSunset overwrite only one holder's sun texts, so the next bind of that page restores the
 * forecast's own times.
 */
using System;
using System.Collections.Generic;
using Android.App;
using Android.Graphics;
using Android.Util;
using Android.Views;
using Android.Widget;
using AndroidX.RecyclerView.Widget;
using EvneRex.Views;
using Veltelio;

namespace EvneRex
{
    /// <summary>
    /// Pages of the weather tile, one per forecast period: the period's times, the forecast itself,
    /// and sunrise and sunset, which the live controller values replace on the page shown.
    /// </summary>
    public class WeatherAdapter : RecyclerView.Adapter
    {
        private List<WeatherForecast> _weathers = new List<WeatherForecast>();
        private Activity _context;
        private ThemeHelper ThemeHelper;
        private CellConfig _cellConfig;

        public WeatherAdapter(Activity context, ThemeHelper ThemeHelper, CellConfig cellConfig)
        {
            _context = context;
            this.ThemeHelper = ThemeHelper;
            _cellConfig = cellConfig;
        }

        public void UpdateWeathers(List<WeatherForecast> weathers)
        {
            // The caller's list itself is kept, not copied, and NotifyDataSetChanged makes every
            // visible page rebind.
            _weathers = weathers;
            NotifyDataSetChanged();
        }

        /// <summary>
        /// A holder that is not laid out (null) is skipped.
        /// </summary>
        public void UpdateSunrise(RecyclerView.ViewHolder holder, TimeSpan? value)
        {
            if (holder is WeatherHolder weatherHolder)
            {
                weatherHolder.Sunrise.Text = FormatTime("↑ ", value);
            }
        }

        public void UpdateSunset(RecyclerView.ViewHolder holder, TimeSpan? value)
        {
            if (holder is WeatherHolder weatherHolder)
            {
                weatherHolder.Sunset.Text = FormatTime("↓ ", value);
            }
        }

        private static string FormatTime(string arrow, TimeSpan? time)
        {
            // A missing time gives an empty text rather than a bare arrow. For example, 6 h 5 min
            // becomes "↑ 06:05"; hh reads only the hour field, so any whole days in the span are
            // dropped.
            return time == null ? string.Empty : arrow + time.Value.ToString(@"hh\:mm");
        }

        public override int ItemCount => _weathers.Count;

        public override void OnBindViewHolder(RecyclerView.ViewHolder holder, int position)
        {
            var weather = _weathers[position];
            // The cast relies on OnCreateViewHolder, which only ever creates WeatherHolder.
            var weatherHolder = holder as WeatherHolder;

            // Only the 24-hour clock times are shown, for example "09:00 - 12:00"; the date is
            // not.
            weatherHolder.Time.Text = $"{weather.From:HH:mm} - {weather.To:HH:mm}";
            weatherHolder.Forecast.SetParams(ThemeHelper, weather);
            weatherHolder.Sunrise.Text = FormatTime("↑ ", weather.Sunrise?.TimeOfDay);
            weatherHolder.Sunset.Text = FormatTime("↓ ", weather.Sunset?.TimeOfDay);
        }

        public override RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
        {
            // Colour and sizes are read per created page, so a recycled page keeps the values it
            // was created with.
            var textColor = new Color(ThemeHelper.GetTextColor());
            var screenSize = ScreenHelper.PopulateScreenSizingConfig(_context);

            var page = new LinearLayout(_context) { Orientation = Orientation.Vertical };
            // Each page is one cell wide, so the snap helper turns one forecast at a time.
            page.LayoutParameters = new ViewGroup.LayoutParams(_cellConfig.Width, ViewGroup.LayoutParams.MatchParent);
            page.SetGravity(GravityFlags.CenterHorizontal);

            var holder = new WeatherHolder(page)
            {
                Time = new TextView(_context),
                Forecast = new WeatherModalItemView(_context),
                Sunrise = new TextView(_context),
                Sunset = new TextView(_context)
            };

            // Only the three text lines are styled here; the forecast view receives the
            // ThemeHelper through SetParams when it is bound.
            foreach (var text in new[] { holder.Time, holder.Sunrise, holder.Sunset })
            {
                text.SetTextColor(textColor);
                text.SetTextSize(ComplexUnitType.Sp, screenSize.Body);
            }

            var sun = new LinearLayout(_context) { Orientation = Orientation.Horizontal };
            sun.AddView(holder.Sunrise);
            sun.AddView(holder.Sunset);
            // The left padding on the sunset text separates it from the sunrise text in the shared
            // row.
            holder.Sunset.SetPadding(screenSize.PaddingSize, 0, 0, 0);

            page.AddView(holder.Time);
            page.AddView(holder.Forecast);
            page.AddView(sun);
            return holder;
        }

        private class WeatherHolder : RecyclerView.ViewHolder
        {
            public TextView Time { get; set; }
            public WeatherModalItemView Forecast { get; set; }
            public TextView Sunrise { get; set; }
            public TextView Sunset { get; set; }

            public WeatherHolder(View view) : base(view)
            {
            }
        }
    }
}
