using System;

namespace Veltelio
{
    /// <summary>
    /// A json serializable weather forecast
    /// </summary>
    public class WeatherForecast
    {
        /// <summary>
        /// Gets or sets the location name.
        /// </summary>
        public string Location { get; set; }

        /// <summary>
        /// Gets or sets the valid from.
        /// </summary>
        public DateTime From { get; set; }

        /// <summary>
        /// Gets or sets the valid to.
        /// </summary>
        public DateTime To { get; set; }

        /// <summary>
        /// Gets or sets the text.
        /// </summary>
        public string Text { get; set; }

        /// <summary>
        /// Gets or sets the temperature in celsius.
        /// </summary>
        public double TemperatureInCelsius { get; set; }

        #region precipitation data

        /// <summary>
        /// Gets or sets the precipitation unit [1.10 supported].
        /// </summary>
        public string PrecipitationUnit { get; set; } = "mm";

        /// <summary>
        /// Gets or sets the precipitation [1.10 supported].
        /// </summary>
        public double Precipitation { get; set; }

        /// <summary>
        /// Gets or sets the precipitation minimum if defined [1.10 supported].
        /// </summary>
        public double PrecipitationMin { get; set; }

        /// <summary>
        /// Gets or sets the precipitation maximum if defined [1.10 supported].
        /// </summary>
        public double PrecipitationMax { get; set; }

        /// <summary>
        /// Gets or sets the pressure unit [1.10 supported].
        /// </summary>
        public string PressureUnit { get; set; } = "hPa";

        /// <summary>
        /// Gets or sets the pressure [1.10 supported].
        /// </summary>
        public double Pressure { get; set; }

        /// <summary>
        /// Gets or sets the wind speed unit [1.10 supported].
        /// </summary>
        public string WindSpeedUnit { get; set; } = "m/s";

        /// <summary>
        /// Gets or sets the wind speed [1.10 supported].
        /// </summary>
        public double WindSpeed { get; set; }

        /// <summary>
        /// Gets or sets the wind direction in degree [1.10 supported].
        /// </summary>
        public double WindDirection { get; set; }
        #endregion

        #region sunrise and sunset data

        /// <summary>
        /// Gets or sets the date time of the sunrise if applicable [1.10 supported].
        /// </summary>
        public DateTime? Sunrise { get; set; }

        /// <summary>
        /// Gets or sets the date time of the sunset if applicable [1.10 supported].
        /// </summary>
        public DateTime? Sunset { get; set; }

        /// <summary>
        /// Gets or sets the symbol class if defined [1.10 supported].
        /// </summary>
        public WeatherForecastSymbol Symbol { get; set; }

        /// <summary>
        /// Gets or sets the symbol code [1.10 supported].
        /// </summary>
        public string SymbolCode { get; set; }

        /// <summary>
        /// Gets or sets the symbol URL if defined [1.10 supported].
        /// </summary>
        public string SymbolUrl { get; set; }

        /// <summary>
        /// Gets or sets the night symbol URL if defined [2.10 supported].
        /// </summary>
        public string NightSymbolUrl { get; set; }
        #endregion

        #region metadata

        /// <summary>
        /// Gets or sets the data valid next interval.
        /// </summary>
        public DateTime NextForecastTime { get; set; }

        /// <summary>
        /// Gets or sets the metadata updated at.
        /// </summary>
        public DateTime UpdatedAt { get; set; }

        /// <summary>
        /// Gets or sets the credit text.
        /// </summary>
        public string Credit { get; set; }

        /// <summary>
        /// Gets or sets the period in hours if provided.
        /// </summary>
        public int Period { get; set; }
        #endregion
    }
}
