/*
 * Shows a weather card: a horizontally paged list of up to four forecasts with a dot indicator,
 * plus sunrise and sunset values pushed from the controller. SetParams builds the adapter and
 * posts StartAutoUpdate. StartAutoUpdate shows any cached forecasts, starts a background loop that
 * reloads the forecast and picks its next reload time, and subscribes to sunrise and sunset
 * updates. Background work reaches the views through RunOnUiThread. StopAutoUpdate, called from
 * OnDestroyView, cancels the loop and detaches the handlers. WeatherHelper supplies the request
 * user agent and turns wind degrees into compass labels.
 */
using Android.Content;
using AndroidX.RecyclerView.Widget;
using Android.Graphics;
using Android.OS;
using Android.Util;
using Android.Views;
using Android.Widget;
using AndroidX.CardView.Widget;
using System;
using System.Collections.Generic;
using Android.App;
using System.Linq;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Android.Views.Animations;
using AndroidX.Core.Content;
using Android.Content.Res;
using AndroidX.Fragment.App;
using EvneRex.Views;
using AlertDialog = AndroidX.AppCompat.App.AlertDialog;
using Veltelio;
using Console = System.Console;
using Math = System.Math;
using TimeUnit = Java.Util.Concurrent.TimeUnit;
using R = EvneRex.Resource.Id;

namespace EvneRex
{
    public class WeatherView : RelativeLayout, ViewTreeObserver.IOnScrollChangedListener, IDestroyable
    {
        [Bind(R.WeatherCard)]
        public CardView Card { get; private set; }

        [Bind(R.WeatherList)]
        public RecyclerView WeatherList { get; private set; }

        [Bind(R.WeatherCellDots)]
        public DotsView DotsLayout { get; private set; }

        private Activity _context;
        private CancellationTokenSource _cancellationTokenSource;
        private List<WeatherForecast> _weathers = new List<WeatherForecast>();
        private WeatherAdapter _weatherAdapter;
        private LinearLayoutManager _linearManager;
        /// <summary>
        /// Index of the page on screen, starting at 0; the dots and the sunrise/sunset refreshes
        /// both use it.
        /// </summary>
        private int _lastVisibleItem;
        private ThemeHelper _themeHelper;
        private Project _project;
        private SunRise _sunrise;
        private SunSet _sunset;

        private MultiplexingControllerClientManager _client;

        internal IWeatherView ParentDelegate;

        public WeatherView(Context context) : base(context)
        {
            Initialize(context);
        }

        public WeatherView(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            Initialize(context);
        }

        public WeatherView(Context context, IAttributeSet attrs, int defStyle) : base(context, attrs, defStyle)
        {
            Initialize(context);
        }

        private void Initialize(Context context)
        {
            Inflate(context, Resource.Layout.WeatherView, this);

            Utils.InitializeBindings(this);

            _linearManager = new LinearLayoutManager(context, LinearLayoutManager.Horizontal, false);
            WeatherList.SetLayoutManager(_linearManager);

            // Snaps scrolling so the list settles on a single item rather than stopping between
            // forecasts.
            var snapHelper = new PagerSnapHelper();
            snapHelper.AttachToRecyclerView(WeatherList);

            // View.ScrollChange exists only from API 23 (M); older versions use the view tree's
            // scroll listener, and both paths end in OnScrollChanged.
            if (Build.VERSION.SdkInt >= BuildVersionCodes.M)
            {
                WeatherList.ScrollChange += OnScrolled;
            }
            else
            {
                WeatherList.ViewTreeObserver.AddOnScrollChangedListener(this);
            }

            _context = context as Activity;
        }

        public void SetParams(ThemeHelper ThemeHelper, Project project, SunRise sunrise, SunSet sunset, MultiplexingControllerClientManager client)
        {
            _themeHelper = ThemeHelper;
            _project = project;
            _sunrise = sunrise;
            _sunset = sunset;
            _client = client;
        
            Card.SetParams(_context.GetString(Resource.String.weather), ThemeHelper, Resource.Drawable.ic_cloudy);
            Card.SetDetailsIcon(_context.GetString(Resource.String.weather_details));
            Card.SetSettings(OnExpandClick);

            _weatherAdapter = new WeatherAdapter(_context, ThemeHelper, ScreenHelper.PopulateCellConfig(_context));
            WeatherList.SetAdapter(_weatherAdapter);

            SetBackgroundColor(new Color(ThemeHelper.GetTileBackgroundColor()));

            // Posted so the update starts from the UI thread's queue after SetParams returns.
            Post(() => { StartAutoUpdate(); });
        }

        public void OnScrollChanged()
        {
            // A page counts as shown only when it is the single completely visible item, and the
            // dots change only when that page differs from the last one.
            var firstLocation = _linearManager.FindFirstCompletelyVisibleItemPosition();
            var lastLocation = _linearManager.FindLastCompletelyVisibleItemPosition();

            if (firstLocation == lastLocation && _lastVisibleItem != firstLocation)
            {
                _lastVisibleItem = firstLocation;
                DotsLayout.Select(_lastVisibleItem);
            }
        }

        public void OnScrolled(object sender, ScrollChangeEventArgs e)
        {
            OnScrollChanged();
        }

        private void OnUpdateSunrise(object sender, UpdateEventArgs e)
        {
            _context.RunOnUiThread(() =>
            {
                // The new value goes to the holder of the page now on screen, found by
                // _lastVisibleItem.
                var holder = WeatherList.FindViewHolderForAdapterPosition(_lastVisibleItem);
                _weatherAdapter.UpdateSunrise(holder, ((SunRise)sender).Value());
            }); 
        }

        private void OnUpdateSunset(object sender, UpdateEventArgs e)
        {
            _context.RunOnUiThread(() =>
            {
                var holder = WeatherList.FindViewHolderForAdapterPosition(_lastVisibleItem);
                _weatherAdapter.UpdateSunset(holder, ((SunSet)sender).Value());
            }); 
        }

        public void StartAutoUpdate()
        {
            // Cached forecasts appear at once. The loop is started without awaiting and runs until
            // the token created here is cancelled. Sunrise and sunset handlers are attached and
            // registered only when a client is present.
            ShowWeatherForecast();
            AutoUpdateAsync((_cancellationTokenSource = new CancellationTokenSource()).Token).ConfigureAwait(false);

            if (_client != null)
            {
                if (_sunrise != null)
                {
                    _sunrise.Update += OnUpdateSunrise;
                    _client.RegisterAndSubscribeToObjectAsync(_sunrise);
                }

                if (_sunset != null)
                {
                    _sunset.Update += OnUpdateSunset;
                    _client.RegisterAndSubscribeToObjectAsync(_sunset);
                }
            }
        }

        public void StopAutoUpdate()
        {
            // Cancelling ends AutoUpdateAsync at its next delay. The handlers are removed even
            // when none was added; in C#, removing an unattached handler has no effect.
            _cancellationTokenSource?.Cancel();

            if (_sunrise != null)
            {
                _sunrise.Update -= OnUpdateSunrise;
            }

            if (_sunset != null)
            {
                _sunset.Update -= OnUpdateSunset;
            }
        }

        private async Task LoadWeatherForecastAsync()
        {
            var defaultLatLng = Resources.GetString(Resource.String.weather_location);
            // The location comes from a string resource; 15 and the user agent are passed as
            // given. A null or empty result leaves _weathers unchanged, so the last forecast
            // received stays on screen.
            var weatherForecasts = await _project.GetWeatherForecastAsync(defaultLatLng, 15, WeatherHelper.UserAgent).ConfigureAwait(false);
            if (weatherForecasts != null && weatherForecasts.Any())
            {
                _weathers = weatherForecasts;
            }
        }

        private void ShowWeatherForecast()
        {
            if (_weathers != null && _weathers.Any())
            {
                // Only the first four forecasts are shown; the dots, the adapter and the parent
                // all receive this same copy.
                var weathers = _weathers.Take(4).ToList();
                _context.RunOnUiThread(() =>
                {
                    DotsLayout.SetParams(weathers.Count, _lastVisibleItem, _themeHelper);
                    _weatherAdapter.UpdateWeathers(weathers);
                    ParentDelegate?.UpdateWeathers(weathers);
                });
            }
        }

        private async Task AutoUpdateAsync(CancellationToken cancellationToken)
        {
            while (true)
            {
                TimeSpan waitTime;

                try
                {
                    await LoadWeatherForecastAsync().ConfigureAwait(false);

                    // The time until the first forecast's To is clamped to 5–30 minutes. For
                    // example, To 12 minutes ahead waits 12, a past time or DateTime.MinValue (no
                    // forecasts) waits 5, and two hours ahead waits 30.
                    DateTime nextUpdateTime = DateTime.MinValue;
                    if (_weathers != null && _weathers.Any())
                    {
                        nextUpdateTime = _weathers.FirstOrDefault().To;
                    }

                    // This should give us a max wait time of 30 minutes and a min of 5 minutes
                    waitTime = TimeSpan.FromMilliseconds(Math.Min(TimeSpan.FromMinutes(30).TotalMilliseconds,
                                Math.Max(TimeSpan.FromMinutes(5).TotalMilliseconds, (nextUpdateTime - DateTime.Now).TotalMilliseconds)));
                }
                catch (Exception ex)
                {
                    // Any load failure waits one hour instead; the cached forecast is still
                    // redrawn below.
                    Console.Error.WriteLine($"Could not get weather forecast: {ex} Retrying in 1 hour.");
                    waitTime = TimeSpan.FromHours(1);
                }

                ShowWeatherForecast();
                try
                {
                    // Only cancellation ends the loop; any other exception from the delay is
                    // ignored and the next pass reloads at once.
                    await Task.Delay(waitTime, cancellationToken).ConfigureAwait(false);
                }
                catch (Exception ex)
                {
                    if (ex is OperationCanceledException)
                    {
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// An async void click handler, so exceptions must be caught here. The await may resume off
        /// the UI thread, so the parent is called through RunOnUiThread with the full list rather
        /// than the four-item cut.
        /// </summary>
        public async void OnExpandClick(object sender, EventArgs e)
        {
            try
            {
                // Only load weather if not already loaded
                if (!_weathers.Any())
                {
                    await LoadWeatherForecastAsync().ConfigureAwait(false);
                }

                _context.RunOnUiThread(() =>
                {
                    ParentDelegate?.OnWeatherExpandClick(_weathers);
                });
            }
            catch (Exception ex)
            {
                if (ex is OperationCanceledException)
                {
                    return;
                }

                Console.Error.WriteLine($"Could not get weather forecast: {ex}");
            }
        }

        /// <summary>
        /// Stops updates and resets the dots to zero pages.
        /// </summary>
        public void OnDestroyView()
        {
            StopAutoUpdate();

            DotsLayout.SetParams(0, 0, _themeHelper);
        }
    }

    /// <summary>
    /// Holds the user agent sent with forecast requests and a wind-direction formatter.
    /// </summary>
    public class WeatherHelper
    {
        public const string UserAgent = "weatherapp.example";

        public string GetWindDirectionString(double degrees)
        {
            // Degrees fall into 22.5° sectors, two per label: 45° gives 2 → NØ, 350° gives 15 → N.
            // N covers sectors 0 and 15, so 0–22.5° and 337.5–360°. Values of 360° or more give 16
            // or higher and return null.
            switch ((int)(degrees / 22.5))
            {
                case 0:
                case 15:
                    return "N";
                case 1:
                case 2:
                    return "NØ"; //NØ
                case 3:
                case 4:
                    return "Ø";
                case 5:
                case 6:
                    return "SØ"; //SØ
                case 7:
                case 8:
                    return "S";
                case 9:
                case 10:
                    return "SV";
                case 11:
                case 12:
                    return "V";
                case 13:
                case 14:
                    return "NV";
                default:
                    return null;
            }
        }
    }
}
