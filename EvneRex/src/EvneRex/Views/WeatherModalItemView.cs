/*
 * Renders one weather forecast entry: temperature, precipitation and wind speed, plus an arrow
 * rotated by wind direction, all tinted with the theme's text color. Initialize inflates the
 * layout and sets the body text size. SetParams fills the values and builds the arrow bitmap.
 * GetWindY exposes where the wind label sits.
 */
using System;
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Runtime;
using Android.Text;
using Android.Text.Style;
using Android.Util;
using Android.Views;
using Android.Widget;
using Bumptech.Glide;
using Veltelio;

namespace EvneRex.Views
{
	[Register("com.veltelio.WeatherModalItemView")]
	public class WeatherModalItemView : RelativeLayout
	{
		private ThemeHelper ThemeHelper;
		private WeatherForecast weather;
		/// <summary>
		/// This relative size shrinks the unit text, such as "mm" or the wind unit, to 60% of the
		/// value's size.
		/// </summary>
		private float defaultTextSize = 0.6f;

		[Bind(Resource.Id.Wind)] public TextView Wind { get; private set; }
		[Bind(Resource.Id.Precipitation)] public TextView Precipitation { get; private set; }
		[Bind(Resource.Id.Temperature)] public TextView Temperature { get; private set; }
		[Bind(Resource.Id.WeatherIcon)] public ImageView WeatherIcon { get; private set; }
		private Context _context;

		public WeatherModalItemView(Context context) : base(context) => Initialize(context);

		public WeatherModalItemView(Context context, IAttributeSet attrs) : base(context, attrs) => Initialize(context);

		public WeatherModalItemView(Context context, IAttributeSet attrs, int defStyle) : base(context, attrs, defStyle) => Initialize(context);

		private void Initialize(Context context)
		{
			Inflate(context, Resource.Layout.weather_modal_item_view, this);
			_context = context;
			Utils.InitializeBindings(this);

			ScreenSizingConfig ScreenSizingConfig = ScreenHelper.PopulateScreenSizingConfig(_context);

			Wind.SetTextSize(ComplexUnitType.Sp, ScreenSizingConfig.Body);
			Precipitation.SetTextSize(ComplexUnitType.Sp, ScreenSizingConfig.Body);
		}

		public void SetParams(ThemeHelper ThemeHelper, WeatherForecast weather)
		{
			this.ThemeHelper = ThemeHelper;
			this.weather = weather;

			var textColor = new Color(ThemeHelper.GetTextColor());
			Temperature.SetTextColor(textColor);
			Precipitation.SetTextColor(textColor);
			Wind.SetTextColor(textColor);

			// The icon is looked up as a drawable whose resource name equals the forecast's symbol
			// code. Android's GetIdentifier returns 0 when no drawable has that name.
			int imageResourceId = _context.Resources.GetIdentifier(weather.SymbolCode, "drawable", _context.PackageName);
			Glide.With(_context).Load(imageResourceId).Into(WeatherIcon);

			// The ASCII hyphen is swapped for a typographic minus sign, so -3 becomes "−3°".
			Temperature.Text = weather.TemperatureInCelsius.ToString().Replace('-', '−') + "°";

			int arrowSize = (int)TypedValue.ApplyDimension(ComplexUnitType.Dip, 20, _context.Resources.DisplayMetrics);
			// The arrow is 20dp converted to pixels, minus 6 pixels, on each side. At density 2
			// that is 40 - 6 = 34 px square.
			BitmapDrawable arrow = new BitmapDrawable(_context.Resources, Bitmap.CreateScaledBitmap(BitmapHelper.GetBitmap(_context, Resource.Drawable.ic_arrow), arrowSize - 6, arrowSize - 6, true));
			BitmapHelper.GetTintedDrawable(arrow, textColor);

			//precipitation
			string precipitationVal = weather.Precipitation.ToString();
			// A value of -1 in either bound means no range. When both bounds are set, min 0.2 and
			// max 1.5 with unit "mm" give "0.2-1.5 mm"; otherwise the single precipitation value
			// is used.
			if (weather.PrecipitationMin != -1 && weather.PrecipitationMax != -1)
			{
				precipitationVal = weather.PrecipitationMin.ToString() + "-" + weather.PrecipitationMax.ToString();
			}
			precipitationVal = precipitationVal + " " + weather.PrecipitationUnit;
			var minPrecipitation = new SpannableString(precipitationVal);
			// IndexOf finds the first occurrence of the unit, so the smaller size span covers only
			// the unit text.
			int startPrecipitationIndex = precipitationVal.IndexOf(weather.PrecipitationUnit);
			minPrecipitation.SetSpan(new RelativeSizeSpan(defaultTextSize), startPrecipitationIndex, startPrecipitationIndex + weather.PrecipitationUnit.Length, default(SpanTypes));
			Precipitation.TextFormatted = minPrecipitation;
			Precipitation.Visibility = ViewStates.Visible;

			//wind
			int speed = (int)Math.Round(weather.WindSpeed);
			string windSpeedVal = speed.ToString() + " " + weather.WindSpeedUnit + " ";
			var windSpeed = new SpannableString(windSpeedVal);
			int startWindIndex = windSpeedVal.IndexOf(weather.WindSpeedUnit);
			windSpeed.SetSpan(new RelativeSizeSpan(defaultTextSize), startWindIndex, startWindIndex + weather.WindSpeedUnit.Length, SpanTypes.ExclusiveExclusive);
			Wind.TextFormatted = windSpeed;

			Matrix rotateMatrix = new Matrix();
			// The arrow is rotated by the wind direction plus 180 degrees. A direction of 90 gives
			// a 270-degree rotation.
			rotateMatrix.PostRotate((float)weather.WindDirection + 180);
			// The rotated bitmap is a new drawable, so it is tinted again before it is attached to
			// the right of the wind text.
			arrow = new BitmapDrawable(_context.Resources, Bitmap.CreateBitmap(arrow.Bitmap, 0, 0, arrow.Bitmap.Width, arrow.Bitmap.Height, rotateMatrix, true));
			BitmapHelper.GetTintedDrawable(arrow, textColor);
			Wind.SetCompoundDrawablesWithIntrinsicBounds(null, null, arrow, null);
		}

		public float GetWindY()
		{
			return Wind.GetY();
		}
	}
}
