/*
 * Holds one titled list of devices and orders it according to a list position. Position 0 is
 * battery level, 1 is last contact time descending, and 2 is devices that never transmitted, left
 * unsorted. The same position must be passed to the constructor and to Sort, because the
 * constructor sets the title, direction and sorting flag while Sort picks the sort key.
 */
using System.Collections.Generic;
using System.Linq;
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.OS;
using Android.Views;
using AndroidX.RecyclerView.Widget;
using Veltelio;

namespace EvneRex
{
    public class EquipmentList
    {
        public string Title { get; set; }
        public List<DeviceItem> Items { get; set; }
        public bool EnableSorting { get; set; } = true;
        public QuerySortDirection SortDirection { get; set; }

        /// <summary>
        /// Any position other than 0, 1 or 2 keeps the given title and the default settings.
        /// </summary>
        public EquipmentList(string title, List<DeviceItem> items, int position)
        {
            Title = title;
            Items = items;

            if (position == 0)
            {
                Title = Application.Context.GetString(Resource.String.sensor_title_battery_asc);
                return;
            }

            if (position == 1)
            {
                SortDirection = QuerySortDirection.Descending;
                Title = Application.Context.GetString(Resource.String.sensor_title_transmission_desc);
                return;
            }

            if (position == 2)
            {
                EnableSorting = false;
                Title = Application.Context.GetString(Resource.String.sensor_title_never_transmitted);
                return;
            }
        }

        public void Sort(int position)
        {
            if (position == 0)
            {
                // Devices with a battery value sort before those without, then by the value
                // itself. For example, [null, 40, 10] becomes [10, 40, null] ascending and [40,
                // 10, null] descending.
                if (SortDirection == QuerySortDirection.Ascending)
                    Items = Items.OrderByDescending(d => d.BatteryPercent.HasValue).ThenBy(d => d.BatteryPercent).ToList();
                else
                    Items = Items.OrderByDescending(d => d.BatteryPercent.HasValue).ThenByDescending(d => d.BatteryPercent).ToList();

                return;
            }

            // No branch handles position 2, so that list keeps the order it was given.
            if (position == 1)
            {
                if (SortDirection == QuerySortDirection.Ascending)
                    Items = Items.OrderBy(d => d.LastContactTimeUtc).ToList();
                else
                    Items = Items.OrderByDescending(d => d.LastContactTimeUtc).ToList();
            }
        }
    }
}
