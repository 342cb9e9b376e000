/*
 * Rows are created and styled once in OnCreateViewHolder, then filled in OnBindViewHolder from the
 * Items list that the base adapter holds. Each bind sets the device name, a subtitle made of last
 * contact time and zone, a battery percentage coloured by threshold, and the row background.
 */
using System;
using Android.Content;
using Android.Graphics;
using Android.Views;
using AndroidX.RecyclerView.Widget;

namespace EvneRex
{
    /// <summary>
    /// Rows for one device: name, last contact time with zone, and battery level.
    /// </summary>
    public class EquipmentListAdapter : BaseListAdapter<Veltelio.DeviceItem>
    {
        #region Constructor

        public EquipmentListAdapter(Context context, ThemeHelper theme) : base(context, theme)
        {
            // The colour comes from the theme at construction, but ItemBackgroundColor has a
            // public setter, and each bind applies whatever value it holds then.
            ItemBackgroundColor = new Color((int)Theme.ModalBackgroundSecondaryColor);
        }

        #endregion

        #region Overrides

        public override void OnBindViewHolder(RecyclerView.ViewHolder holder, int position)
        {
            var itemHolder = holder as EquipmentListItemViewHolder;

            var deviceItem = Items[position];

            itemHolder.Title.Text = deviceItem.DeviceName;
            // Trim drops the leading or trailing space left when one of the parts is empty.
            itemHolder.Subtitle.Text = string.Join(' ', new string[] { deviceItem.LastContactTimeUtcFormatted, deviceItem.ZoneName }).Trim();

            // Check for battery info
            if (deviceItem.BatteryPercent != null)
            {
                // For example, a BatteryPercent of 15 shows as "15 %".
                itemHolder.RightText.Text = $"{deviceItem.BatteryPercent} %";

                // Critical
                if (deviceItem.BatteryPercent.Value <= 20)
                {
                    // At 20 or below the text turns red, from 21 to 50 it turns orange, and above
                    // 50 this method sets no colour.
                    itemHolder.RightText.SetTextColor(Theme.VeltelioRedError);
                }
                else if (deviceItem.BatteryPercent.Value > 20)
                {
                    // Low
                    if (deviceItem.BatteryPercent.Value <= 50)
                    {
                        itemHolder.RightText.SetTextColor(Theme.VeltelioOrangeInfo);
                    }
                }
            }
            else
            {
                // With no battery value the text is cleared, so a reused row does not keep an
                // earlier device's percentage.
                itemHolder.RightText.Text = string.Empty;
            }

            itemHolder.Container.SetBackgroundColor(ItemBackgroundColor);
        }

        public override RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
        {
            var view = LayoutInflater.From(Context).Inflate(Resource.Layout.equipment_list_item, parent, false);

            var itemHolder = new EquipmentListItemViewHolder(view);

            var screenSizingConfig = ScreenHelper.PopulateScreenSizingConfig(Context);

            // Subtitle is accessed with ?., so a holder without a subtitle view skips its sizing
            // and colour.
            itemHolder.Subtitle?.SetTextSize(Android.Util.ComplexUnitType.Sp, screenSizingConfig.Footnote);

            itemHolder.Title.SetTextColor(Theme.TextColor);
            itemHolder.RightText.SetTextColor(Theme.TextColor);
            itemHolder.Subtitle?.SetTextColor(Theme.FootnoteColor);

            return itemHolder;
        }

        #endregion
    }
}
