/*
 * Both methods take a WeatherForecast list: one expands it, the other updates it.
 */
using System.Collections.Generic;

namespace EvneRex
{
    public interface IWeatherView
    {
        void OnWeatherExpandClick(List<Veltelio.WeatherForecast> weathers);

        void UpdateWeathers(List<Veltelio.WeatherForecast> weathers);
    }
}
