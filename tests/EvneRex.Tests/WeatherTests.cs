using System.Linq;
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

            var forecasts = await project.GetWeatherForecastAsync("59.9,10.7", 2, "EvneRex-test");

            Assert.Equal(2, forecasts.Count);
            Assert.Equal("Cloudy", forecasts[0].Text);
        }
    }
}
