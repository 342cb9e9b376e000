/*
 * Binds forecast days, supplied through UpdateWeathers, to cards inflated from
 * adapter_weather_modal. OnCreateViewHolder does the work that is the same for every card: it
 * applies the colours captured in the constructor, draws the card border, sizes the timeline
 * segments from the cell width, and schedules the wind icon alignment. OnBindViewHolder changes
 * only what differs per day: the date and day text, how many of the four forecast slots are
 * visible, and which timeline labels and segments are hidden. Because holders are recycled, each
 * bind resets the slots and the timeline rows before applying the current day's entry count.
 */
using Android.App;
using Android.Content;
using Android.Content.Res;
using Android.Graphics;
using Android.Util;
using Android.Views;
using Android.Widget;
using AndroidX.Core.Content;
using AndroidX.RecyclerView.Widget;
using AndroidX.ViewPager.Widget;
using Java.Util;
using EvneRex.Adapters;
using EvneRex.Helpers;
using EvneRex.Models;
using System;
using System.Collections.Generic;
using System.Linq;

namespace EvneRex.Adapters
{
    /// <summary>
    /// Shows one card per forecast day with up to four forecast slots laid over a timeline.
    /// </summary>
    public class WeatherModalAdapter : RecyclerView.Adapter
    {
        /// <summary>
        /// Starts as an empty list, so ItemCount is zero and nothing binds before UpdateWeathers is
        /// first called.
        /// </summary>
        private List<WeatherForecastDay> _weathers = new List<WeatherForecastDay>();
        private Activity _context;

        /// <summary>
        /// Both colours are read once in the constructor and reused by every holder created
        /// afterwards, so they are never fetched again from ThemeHelper.
        /// </summary>
        private Android.Graphics.Color textColor;
        private Android.Graphics.Color themeColor;

        private ThemeHelper ThemeHelper;
        public WeatherModalAdapter(Activity context, ThemeHelper ThemeHelper)
        {
            this._context = context;
            this.ThemeHelper = ThemeHelper;
            // GetTextColor and GetThemeColor return packed ints, which are wrapped as Color values
            // here so they can be passed straight to SetColorFilter and SetTextColor.
            this.textColor = new Android.Graphics.Color(ThemeHelper.GetTextColor());
            this.themeColor = new Android.Graphics.Color(ThemeHelper.GetThemeColor());
        }


        /// <summary>
        /// Does not notify the adapter; the caller must call NotifyDataSetChanged or set the
        /// adapter afterwards.
        /// </summary>
        public void UpdateWeathers(List<WeatherForecastDay> weathers)
        {
            // Only the reference is stored, so later changes made to the caller's list show up on
            // the next bind.
            this._weathers = weathers;
        }

        /// <summary>
        /// Caches every view lookup once per inflated card, so binding a recycled card does no
        /// FindViewById calls.
        /// </summary>
        private class WeatherModalHolder : RecyclerView.ViewHolder
        {
            public View Container { get; private set; }

            public ImageView HumidImage { get; private set; }

            public ImageView WindImage { get; private set; }

            public TextView Date { get; private set; }

            public TextView Day { get; private set; }

            public TextView ZeroTime { get; private set; }

            public View ZeroTimeView { get; private set; }

            public TextView SixTime { get; private set; }

            public View SixTimeView { get; private set; }

            public TextView TwelveTime { get; private set; }

            public View TwelveTimeView { get; private set; }

            public TextView EighteenTime { get; private set; }

            public View EighteenTimeView { get; private set; }

            public TextView MidnightTime { get; private set; }

            public Views.WeatherModalItemView FirstForecast { get; private set; }

            public Views.WeatherModalItemView SecondForecast { get; private set; }

            public Views.WeatherModalItemView ThirdForecast { get; private set; }

            public Views.WeatherModalItemView FourthForecast { get; private set; }

            public WeatherModalHolder(View view) : base(view)
            {
                Container = view.FindViewById(Resource.Id.containerZone);
                HumidImage = view.FindViewById<ImageView>(Resource.Id.iconHumid);
                WindImage = view.FindViewById<ImageView>(Resource.Id.iconWind);
                Date = view.FindViewById<TextView>(Resource.Id.textDate);
                Day = view.FindViewById<TextView>(Resource.Id.textDay);
                ZeroTime = view.FindViewById<TextView>(Resource.Id.zeroTime);
                ZeroTimeView = view.FindViewById(Resource.Id.zeroTimeView);
                SixTime = view.FindViewById<TextView>(Resource.Id.sixTime);
                SixTimeView = view.FindViewById(Resource.Id.sixTimeView);
                TwelveTime = view.FindViewById<TextView>(Resource.Id.twelveTime);
                TwelveTimeView = view.FindViewById(Resource.Id.twelveTimeView);
                EighteenTime = view.FindViewById<TextView>(Resource.Id.eighteenTime);
                EighteenTimeView = view.FindViewById(Resource.Id.eighteenTimeView);
                MidnightTime = view.FindViewById<TextView>(Resource.Id.midnightTime);
                FirstForecast = view.FindViewById<Views.WeatherModalItemView>(Resource.Id.firstForecast);
                SecondForecast = view.FindViewById<Views.WeatherModalItemView>(Resource.Id.secondForecast);
                ThirdForecast = view.FindViewById<Views.WeatherModalItemView>(Resource.Id.thirdForecast);
                FourthForecast = view.FindViewById<Views.WeatherModalItemView>(Resource.Id.fourthForecast);
            }

        }

        /// <summary>
        /// An empty list shows no cards, but a null list passed to UpdateWeathers throws here.
        /// </summary>
        public override int ItemCount => _weathers.Count;

        /// <summary>
        /// Colours, sizes and the border are already fixed per holder in OnCreateViewHolder, so
        /// binding sets only the per-day text and visibility.
        /// </summary>
        public override void OnBindViewHolder(RecyclerView.ViewHolder holder, int position)
        {
            var weather = _weathers[position];
            var weatherHolder = holder as WeatherModalHolder;

            // Date and DayName are shown exactly as they come from the model, with no formatting
            // applied here.
            weatherHolder.Date.Text = weather.Date;
            weatherHolder.Day.Text = weather.DayName;

            //reset
            weatherHolder.FirstForecast.Visibility = ViewStates.Gone;
            weatherHolder.SecondForecast.Visibility = ViewStates.Gone;
            weatherHolder.ThirdForecast.Visibility = ViewStates.Gone;
            weatherHolder.FourthForecast.Visibility = ViewStates.Gone;

            // Slots fill in list order. The fourth slot takes Last(), so with more than four
            // entries the ones between the third and the last are skipped.
            if (weather.weathers.Count >= 1)
            {
                weatherHolder.FirstForecast.Visibility = ViewStates.Visible;
                weatherHolder.FirstForecast.SetParams(this.ThemeHelper, weather.weathers.First());
            }

            if (weather.weathers.Count >= 2)
            {
                weatherHolder.SecondForecast.Visibility = ViewStates.Visible;
                weatherHolder.SecondForecast.SetParams(this.ThemeHelper, weather.weathers[1]);
            }

            if (weather.weathers.Count >= 3)
            {
                weatherHolder.ThirdForecast.Visibility = ViewStates.Visible;
                weatherHolder.ThirdForecast.SetParams(this.ThemeHelper, weather.weathers[2]);
            }

            if (weather.weathers.Count >= 4)
            {
                weatherHolder.FourthForecast.Visibility = ViewStates.Visible;
                weatherHolder.FourthForecast.SetParams(this.ThemeHelper, weather.weathers.Last());
            }


            //Reset the timeRows
            weatherHolder.ZeroTime.Visibility = ViewStates.Visible;
            weatherHolder.ZeroTimeView.Visibility = ViewStates.Visible;
            weatherHolder.SixTime.Visibility = ViewStates.Visible;
            weatherHolder.SixTimeView.Visibility = ViewStates.Visible;
            weatherHolder.TwelveTime.Visibility = ViewStates.Visible;
            weatherHolder.TwelveTimeView.Visibility = ViewStates.Visible;
            // The three checks are cumulative. With two entries, the first two conditions hold, so
            // the zero and six labels and segments are hidden while twelve stays visible. With no
            // entries all three hold. EighteenTime, EighteenTimeView and MidnightTime are never
            // hidden by this method.
            if (weather.weathers.Count <= 3)
            {
                weatherHolder.ZeroTime.Visibility = ViewStates.Gone;
                weatherHolder.ZeroTimeView.Visibility = ViewStates.Gone;
            }

            if (weather.weathers.Count <= 2)
            {
                weatherHolder.SixTime.Visibility = ViewStates.Gone;
                weatherHolder.SixTimeView.Visibility = ViewStates.Gone;
            }

            if (weather.weathers.Count <= 1)
            {
                weatherHolder.TwelveTime.Visibility = ViewStates.Gone;
                weatherHolder.TwelveTimeView.Visibility = ViewStates.Gone;
            }
        }

        public override RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
        {
            // attachToRoot is false because RecyclerView attaches the item view itself; parent is
            // passed only so the layout params resolve.
            var view = LayoutInflater.From(this._context).Inflate(Resource.Layout.adapter_weather_modal, parent, false);
            var wHolder = new WeatherModalHolder(view);

            //Color the icons
            wHolder.HumidImage.SetColorFilter(textColor);
            wHolder.WindImage.SetColorFilter(textColor);
            wHolder.Date.SetTextColor(textColor);
            wHolder.Day.SetTextColor(themeColor);


            //compnsate for 20 margin on each side
            int dimensions = ScreenHelper.PopulateCellConfig(_context).Width - (int)TypedValue.ApplyDimension(ComplexUnitType.Dip, 40, this._context.Resources.DisplayMetrics);


            // Color is a struct, so this copy can take the lower alpha without changing textColor,
            // which the date, icons and timeline still use at full opacity.
            Android.Graphics.Color strokeColor = textColor;
            // Alpha 150 of 255 gives the card border a faded version of the text colour.
            strokeColor.A = 150;
            // The 3 dp corner radius and 1 dp stroke width are converted to pixels for the current
            // display. The (int) cast packs the faded colour into an ARGB int for the stroke
            // argument.
            wHolder.Container.Background = ThemeHelper.CreateSquareShape(ThemeHelper.GetModalBackgroundColor(),
                EvneRex.RoundCornerType.All, (int)TypedValue.ApplyDimension(ComplexUnitType.Dip, 3, this._context.Resources.DisplayMetrics), (int)strokeColor, (int)TypedValue.ApplyDimension(ComplexUnitType.Dip, 1, this._context.Resources.DisplayMetrics));
            wHolder.Container.RequestLayout();


            // dimensions is the cell width minus 40 dp. For example, a 1080 px cell with 40 dp
            // equal to 110 px gives 970 / 6 = 161 px per segment, because integer division drops
            // the remainder. Four segments take four sixths of the usable width.
            int width = dimensions / 6;

            //Color Timeline                    
            wHolder.ZeroTime.SetTextColor(textColor);
            wHolder.ZeroTimeView.SetBackgroundColor(textColor);
            // Segment widths are set only when the holder is created, so every card shares the
            // same timeline geometry regardless of how many forecasts it shows.
            wHolder.ZeroTimeView.LayoutParameters.Width = width;
            wHolder.ZeroTimeView.RequestLayout();
            wHolder.SixTime.SetTextColor(textColor);
            wHolder.SixTimeView.SetBackgroundColor(textColor);
            wHolder.SixTimeView.LayoutParameters.Width = width;
            wHolder.SixTimeView.RequestLayout();
            wHolder.TwelveTime.SetTextColor(textColor);
            wHolder.TwelveTimeView.SetBackgroundColor(textColor);
            wHolder.TwelveTimeView.LayoutParameters.Width = width;
            wHolder.TwelveTimeView.RequestLayout();
            wHolder.EighteenTime.SetTextColor(textColor);
            wHolder.EighteenTimeView.SetBackgroundColor(textColor);
            wHolder.EighteenTimeView.LayoutParameters.Width = width;
            wHolder.EighteenTimeView.RequestLayout();
            wHolder.MidnightTime.SetTextColor(textColor);

            // The wind icon is aligned with the first forecast's wind row. Waiting 200 ms lets
            // that view lay out before GetWindY is read; 3 dp is added as a gap.
            wHolder.FirstForecast.PostDelayed(() =>
            {
                // GetWindY is read inside the delayed callback rather than right away, because it
                // needs the laid-out forecast view. SetMargins on the next line replaces all four
                // margins, so any left, right or bottom margin from the layout becomes zero.
                int windYMove = (int)wHolder.FirstForecast.GetWindY() + (int)TypedValue.ApplyDimension(ComplexUnitType.Dip, 3, this._context.Resources.DisplayMetrics);
                (wHolder.WindImage.LayoutParameters as RelativeLayout.LayoutParams).SetMargins(0, windYMove, 0, 0);
                wHolder.WindImage.RequestLayout();
            }, 200);

            // Text sizes are applied in sp, so they follow the user's font scale; the date uses
            // the Body size and the day name the larger SubTitle size.
            var screenSize = ScreenHelper.PopulateScreenSizingConfig(_context);

            wHolder.Date.SetTextSize(Android.Util.ComplexUnitType.Sp, screenSize.Body);
            wHolder.Day.SetTextSize(Android.Util.ComplexUnitType.Sp, screenSize.SubTitle);

            return wHolder;
        }
    }
}
