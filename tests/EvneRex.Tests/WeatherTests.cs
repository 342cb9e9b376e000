/*
 * Reads weather forecasts for a loaded project, once directly and once through the weather tile.
 * The second test starts the application and a plain activity for the tile to live in. It fetches
 * the forecast itself to know the expected first period, then lets the tile load and compares the
 * first page's heading with that period's From and To times.
 */
using System;
using System.Linq;
using Android.App;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using System.Threading.Tasks;
using Veltelio;
using Xunit;

namespace EvneRex.Tests
{
    // The weather tile asks the project's weather address for the forecast of its place.
    public class WeatherTests
    {
        [Fact]
        public async Task ForecastComesFromTheProjectsWeatherAddress()
        {
            var token = await StandInServer.LoginAsync();
            var webClient = new WebClient(token.Hostname);
            var project = (await webClient.GetProjectsAsync(token, "self")).Single();
            await webClient.GetProjectDetailsAsync(token, project);

            // The arguments are a latitude,longitude text, the number of forecasts to return and a
            // user agent string.
            var forecasts = await project.GetWeatherForecastAsync("59.9,10.7", 2, "EvneRex-test");

            Assert.Equal(2, forecasts.Count);
            Assert.Equal("Cloudy", forecasts[0].Text);
        }

        [Fact]
        public async Task WeatherTileShowsAPagePerForecastPeriod()
        {
            var (token, project) = await ControllerLink.LoadProjectAsync();
            HostEnvironment.StartApplication(new EvneRex.EvneRexlication(IntPtr.Zero, JniHandleOwnership.DoNotTransfer));
            var activity = HostEnvironment.StartActivity(typeof(Activity));
            // The forecast is fetched here with the tile's own user agent, so the expected first
            // period matches what the tile loads.
            var forecast = (await project.GetWeatherForecastAsync("59.9,10.7", 15, EvneRex.WeatherHelper.UserAgent))[0];
            var tile = new EvneRex.WeatherView(activity);

            tile.SetParams(new EvneRex.ThemeHelper(activity, EvneRex.ThemeColor.Dark), project, null, null, null);
            // The loop waits until the tile's adapter has at least one page.
            HostEnvironment.RunUntil(() => tile.WeatherList.GetAdapter().ItemCount > 0);
            tile.OnDestroyView();

            var page = (ViewGroup)tile.WeatherList.FindViewHolderForAdapterPosition(0).ItemView;
            // A period from 18:00 to 21:00, for example, gives the heading "18:00 - 21:00".
            Assert.Equal($"{forecast.From:HH:mm} - {forecast.To:HH:mm}", ((TextView)page.GetChildAt(0)).Text);
        }
    }
}
