/*
 * Shows a modal with daily weather forecasts in a grid. Initialize picks the tablet or small
 * layout and sets a grid layout manager through RedrawView. SetParams fills the header location
 * and credits from the first forecast, applies the theme, creates a new adapter and passes the
 * forecasts to UpdateWeather. UpdateWeather groups raw forecasts into day entries. If it is called
 * before SetParams, only _weathers changes, because the adapter is still null.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.Util;
using Android.Views;
using Android.Widget;
using AndroidX.RecyclerView.Widget;
using EvneRex.Adapters;
using EvneRex.Models;
using Veltelio;

namespace EvneRex.Views
{
	public class WeatherModalView : RelativeLayout
	{
		[Bind(Resource.Id.ModalView)] public ModalView Modal { get; private set; }
		[Bind(Resource.Id.WeatherList)] public RecyclerView WeatherList { get; private set; }
		[Bind(Resource.Id.Credits)] public TextView Credits { get; private set; }
		[Bind(Resource.Id.Container)] public View Container { get; private set; }

		private Activity _context;
		private WeatherModalAdapter weatherAdapter;
		private List<WeatherForecastDay> _weathers = new List<WeatherForecastDay>();

		public WeatherModalView(Context context) : base(context) => Initialize(context);

		public WeatherModalView(Context context, IAttributeSet attrs) : base(context, attrs) => Initialize(context);

		public WeatherModalView(Context context, IAttributeSet attrs, int defStyle) : base(context, attrs, defStyle) => Initialize(context);

		private void Initialize(Context context)
		{
			// Tablets get the full layout, and other screens get the smaller one.
			var resourceId = ScreenHelper.IsTablet ? Resource.Layout.weather_modal_view : Resource.Layout.weather_modal_view_tiny;
			Inflate(context, resourceId, this);
			Utils.InitializeBindings(this);
			// The stored context is null when the given context is not an Activity.
			_context = context as Activity;

			RedrawView();
			ScreenSizingConfig ScreenSizingConfig = ScreenHelper.PopulateScreenSizingConfig(context);
			Credits.SetTextSize(ComplexUnitType.Sp, ScreenSizingConfig.Body);
		}

		public void SetParams(List<Veltelio.WeatherForecast> weathers, EventHandler onExitClick, ThemeHelper ThemeHelper)
		{
			string location = null;
			// For a null or empty list, the location stays null and the credits text is left
			// unchanged.
			if (weathers != null && weathers.Any())
			{
				var sampleWeather = weathers.First();
				location = "   " + sampleWeather.Location;
				Credits.Text = sampleWeather.Credit;
			}
			Modal.SetParams(ThemeHelper, _context.GetString(Resource.String.WeatherForecast), Resource.Drawable.ic_close, onExitClick, location);
			Modal.SetCloseButtonIcon(_context.GetString(Resource.String.FaArrowLeft));
			Container.SetBackgroundColor(new Color(ThemeHelper.GetModalBackgroundColor()));
			Credits.SetTextColor(new Color(ThemeHelper.GetTextColor()));

			weatherAdapter = new WeatherModalAdapter(_context, ThemeHelper);
			WeatherList.SetAdapter(weatherAdapter);
			UpdateWeather(weathers);
		}

		/// <summary>
		/// This is public so it can be called again to recompute the grid's column count from the
		/// current screen configuration.
		/// </summary>
		public void RedrawView()
		{
			var cellConfig = ScreenHelper.PopulateCellConfig(_context);
			var manager = new GridLayoutManager(_context, cellConfig.ColumnCount);
			WeatherList.SetLayoutManager(manager);
			WeatherList.PostInvalidate();
		}

		public void UpdateWeather(List<Veltelio.WeatherForecast> weathers)
		{
			_weathers = ConvertToWeatherDay(weathers);
			weatherAdapter?.UpdateWeathers(_weathers);
		}

		/// <summary>
		/// Gets today, tomorrow and day after tomorrow weathers.
		/// </summary>
		private List<WeatherForecastDay> ConvertToWeatherDay(List<Veltelio.WeatherForecast> weather)
		{
			// The result has at most three entries. Today's entry is added only if some forecast's
			// From falls on today's day of year. Tomorrow and the day after are always added when
			// the list is non-empty. An empty or null list gives an empty result.
			var resultList = new List<WeatherForecastDay>();

			if (weather != null && weather.Any())
			{
				// Only DayOfYear is compared, so a forecast dated on the same day of year in
				// another year also counts as today.
				var todayWeather = weather.Where(arg => arg.From.DayOfYear == DateTime.Today.DayOfYear).ToList();
				if (todayWeather.Any())
				{
					resultList.Add(new WeatherForecastDay(_context, todayWeather, DateTime.Today));
				}

				// Tomorrow and the day after receive the whole forecast list together with their
				// target date, not a pre-filtered list.
				resultList.Add(new WeatherForecastDay(_context, weather, DateTime.Today.AddDays(1)));
				resultList.Add(new WeatherForecastDay(_context, weather, DateTime.Today.AddDays(2)));
			}

			return resultList;
		}
	}
}
