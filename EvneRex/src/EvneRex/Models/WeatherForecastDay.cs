/*
 * Collects one day's forecasts from a list and derives labels for that day: a localized weekday, a
 * weekday-plus-date line, sunrise and sunset as HH:mm, and a day name that reads today or tomorrow
 * where it applies.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Content;
using Veltelio;

namespace EvneRex.Models
{
    public class WeatherForecastDay
    {
        public string Sunrise { get; private set; }
        public string Sunset { get; private set; }
        public string Date { get; private set; }
        public string DayName { get; private set; }
        public List<WeatherForecast> weathers { get; private set; }

        public WeatherForecastDay(Context context, List<WeatherForecast> weather, DateTime date)
        {
            // The Monday string is the default, and the chain below replaces it for the other six
            // days.
            var day = context.Resources.GetString(Resource.String.weather_monday);

            if (date.DayOfWeek == DayOfWeek.Tuesday)
            {
                day = context.Resources.GetString(Resource.String.weather_tuesday);
            }
            else
            if (date.DayOfWeek == DayOfWeek.Wednesday)
            {
                day = context.Resources.GetString(Resource.String.weather_wednesday);
            }
            else
            if (date.DayOfWeek == DayOfWeek.Thursday)
            {
                day = context.Resources.GetString(Resource.String.weather_thursday);
            }
            else
            if (date.DayOfWeek == DayOfWeek.Friday)
            {
                day = context.Resources.GetString(Resource.String.weather_friday);
            }
            else
            if (date.DayOfWeek == DayOfWeek.Saturday)
            {
                day = context.Resources.GetString(Resource.String.weather_saturday);
            }
            else
            if (date.DayOfWeek == DayOfWeek.Sunday)
            {
                day = context.Resources.GetString(Resource.String.weather_sunday);
            }

            var dayfullName = day;

            // Forecasts are matched by the DayOfYear of their From time.
            weathers = weather.Where(arg => arg.From.DayOfYear == date.DayOfYear).ToList();

            // With no matching forecast, Sunrise, Sunset and Date stay null.
            if (weathers.Any())
            {

                var first = weathers.First();

                // Times come from the first matching entry. A missing value becomes
                // default(DateTime), which shows as 00:00.
                Sunrise = GetTime(first.Sunrise.GetValueOrDefault());
                Sunset = GetTime(first.Sunset.GetValueOrDefault());


                Sunrise = GetTime(first.Sunrise.GetValueOrDefault());

                Date = $"{dayfullName} {first.From.ToString("dd.MM.yyyy")}";
            }


            // Dates other than today and tomorrow fall back to the weekday name.
            if (date.DayOfYear == DateTime.Today.DayOfYear)
            {
                DayName = context.Resources.GetString(Resource.String.weather_today);
            }
            else
            if (date.DayOfYear == DateTime.Today.AddDays(1).DayOfYear)
            {
                DayName = context.Resources.GetString(Resource.String.weather_tomorrow);
            }
            else
            {
                DayName = day;
            }
        }

        private string GetTime(DateTime time)
        {
            // PadLeft keeps two digits per part, so 7 hours and 5 minutes give 07:05.
            return time.Hour.ToString().PadLeft(2, '0') + ":" + time.Minute.ToString().PadLeft(2, '0');
        }
    }
}
