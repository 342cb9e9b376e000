/*
 * Static conversions between thermostat, blinds and room-light modes and the bubble or
 * circle-button types that show them, plus the drawable and localized title for each. An instance
 * only holds the localized names of the three thermostat settings, in the order GetSettingsValue
 * expects its position argument. The button-type converters come in pairs, so a mode turned into a
 * button type and back mostly returns the same mode; the cases where it does not are noted on the
 * methods.
 */
using System;
using System.Collections.Generic;
using Android.Content;
using Veltelio;
using EvneRex.Views;

namespace EvneRex
{
    public class HeatHelper
    {
 
        /// <summary>
        /// Index 0 holds the comfort name, 1 saving and 2 frost protection, matching the positions
        /// GetSettingsValue maps.
        /// </summary>
        public string[] settings;

        public HeatHelper(Context context)
        {
			settings = new string[] 
			{
				context.GetString(Resource.String.comfort),
                context.GetString(Resource.String.saving),
                context.GetString(Resource.String.freeze_protection)
			};
		}

        public static ThermostatModusType GetSettingsValue(int position)
        {
            switch (position)
            {
                case 1:
                    return ThermostatModusType.Saving;
                case 2:
                    return ThermostatModusType.FrostProtection;
                // Any position other than 1 or 2, including negative values, falls back to
                // Comfort.
                default:
                    return ThermostatModusType.Comfort;
            }
        }

        /// <summary>
        /// Builds a flag set from a list indexed Monday through Sunday, where each non-blank slot
        /// turns its day on. The list needs at least seven entries or the indexer throws, and
        /// entries past the seventh are ignored. Example: ["x", "", "", "x", "", "", " "] gives
        /// Monday | Thursday, since whitespace counts as blank.
        /// </summary>
        public static WeekDays GetWeekDays(List<string> days)
        {
            // Starts with no flags set, so seven blank entries return the zero value.
            WeekDays weekDays = 0;

            if (!string.IsNullOrWhiteSpace(days[0]))
            {
                weekDays |= WeekDays.Monday;
            }
            if (!string.IsNullOrWhiteSpace(days[1]))
            {
                weekDays |= WeekDays.Tuesday;
            }
            if (!string.IsNullOrWhiteSpace(days[2]))
            {
                weekDays |= WeekDays.Wednesday;
            }
            if (!string.IsNullOrWhiteSpace(days[3]))
            {
                weekDays |= WeekDays.Thursday;
            }
            if (!string.IsNullOrWhiteSpace(days[4]))
            {
                weekDays |= WeekDays.Friday;
            }
            if (!string.IsNullOrWhiteSpace(days[5]))
            {
                weekDays |= WeekDays.Saturday;
            }
            if (!string.IsNullOrWhiteSpace(days[6]))
            {
                weekDays |= WeekDays.Sunday;
            }

            return weekDays;
        }
       
        public static BubbleTypes ConvertToBubbleType(ThermostatModusType type)
        {
            // Frost protection, like any mode other than Comfort and Saving, maps to Empty.
            return ThermostatModusType.Comfort == type ? BubbleTypes.Orange : type == ThermostatModusType.Saving ? BubbleTypes.Green : BubbleTypes.Empty;
        }

        public static NonTouchableCircleButtonTypes ConvertToCircleButtonType(ThermostatModusType type)
        {
			// Every mode but Comfort becomes Green, frost protection included, so
			// ConvertToThermostatModusType turns it back into Saving rather than FrostProtection.
			return ThermostatModusType.Comfort == type ? NonTouchableCircleButtonTypes.Orange : NonTouchableCircleButtonTypes.Green;
        }

        public static NonTouchableCircleButtonTypes ConvertToCircleButtonType(BlindsModusType type)
        {
            return type == BlindsModusType.Open ? NonTouchableCircleButtonTypes.Orange : NonTouchableCircleButtonTypes.Blue;
        }

        public static ThermostatModusType ConvertToThermostatModusType(NonTouchableCircleButtonTypes bubbleType)
        {
			// Any button type other than Orange yields Saving, not just Green.
			return bubbleType == NonTouchableCircleButtonTypes.Orange ? ThermostatModusType.Comfort : ThermostatModusType.Saving;
        }

        public static BlindsModusType ConvertToBlindsModusType(NonTouchableCircleButtonTypes bubbleType)
        {
            // Orange means open; every other type means closed, including the Blue that
            // ConvertToCircleButtonType produces for closed blinds.
            return bubbleType == NonTouchableCircleButtonTypes.Orange ? BlindsModusType.Open : BlindsModusType.Close;
        }

		public static int ConvertToImage(ThermostatModusType type)
		{
			return ThermostatModusType.Comfort == type ? Resource.Drawable.ic_target : Resource.Drawable.saving;
		}
        public static int ConvertToImage(BlindsModusType type)
        {
            return  type == BlindsModusType.Open ? Resource.Drawable.up_arrow : Resource.Drawable.down_arrow;
        }
        /// <summary>
        /// Picks a localized title from the button colour and management type. Combinations without
        /// a branch, such as Green for blinds or Blue for the thermostat, return an empty string.
        /// Grey and Purple ignore the management type, and any other colour not listed, such as
        /// Red, gets the away-mode title for every management type.
        /// </summary>
        public static string ConvertModeToTitle(NonTouchableCircleButtonTypes bubbleType, Context context, ManagementType managementType)
        {
			var title = "";
			if (bubbleType == NonTouchableCircleButtonTypes.Orange)
			{
				if (managementType == ManagementType.Thermostat)
				{
					title = context.Resources.GetString(Resource.String.comfort);
				}
				else if (managementType == ManagementType.Lights)
				{
					title = context.Resources.GetString(Resource.String.all_on);
				}
				else if (managementType == ManagementType.Blinds)
				{
					title = context.Resources.GetString(Resource.String.blinds_open);
				}
			}
			else if (NonTouchableCircleButtonTypes.Green == bubbleType)
			{
				if (managementType == ManagementType.Thermostat)
				{
					title = context.Resources.GetString(Resource.String.saving);
				}
				else if (managementType == ManagementType.Lights)
				{
					title = context.Resources.GetString(Resource.String.normal);
				}
			}
			else if (NonTouchableCircleButtonTypes.Blue == bubbleType)
			{
				if (managementType == ManagementType.Lights)
				{
					title = context.Resources.GetString(Resource.String.night);
				}
                else if (managementType == ManagementType.Blinds) 
                {
                    title = context.Resources.GetString(Resource.String.blinds_close);
                }
			}
			else if (NonTouchableCircleButtonTypes.Grey == bubbleType) 
            {
                title = context.Resources.GetString(Resource.String.all_off);
            }
			else if (NonTouchableCircleButtonTypes.Purple == bubbleType) 
            {
                title = context.Resources.GetString(Resource.String.dimmed_modes);
            } 
			else 
            {
                title = context.Resources.GetString(Resource.String.away_mode);
            }

			return title;
		}

        public static RoomLightModusType ConvertToRoomLightModusType(NonTouchableCircleButtonTypes bubbleType)
        {
            // Inverse of the RoomLightModusType overload of ConvertToCircleButtonType below. The
            // six light modes and six colours pair one to one, and any colour not listed is
            // treated as Away.
            return bubbleType == NonTouchableCircleButtonTypes.Orange ? RoomLightModusType.AllOn :
                NonTouchableCircleButtonTypes.Blue == bubbleType ? RoomLightModusType.Night :
                NonTouchableCircleButtonTypes.Green == bubbleType ? RoomLightModusType.Normal :
                NonTouchableCircleButtonTypes.Grey == bubbleType ? RoomLightModusType.AllOff :
                NonTouchableCircleButtonTypes.Purple == bubbleType ? RoomLightModusType.Dimmed : RoomLightModusType.Away;
        }

        public static int ConvertToImage(RoomLightModusType type)
        {
            // Normal is the fallback drawable, used for Normal itself and for any mode not listed.
            return type == RoomLightModusType.AllOff ? Resource.Drawable.all_off :
                RoomLightModusType.AllOn == type ? Resource.Drawable.all_on :
                RoomLightModusType.Away == type ? Resource.Drawable.away :
                RoomLightModusType.Dimmed == type ? Resource.Drawable.dimmed :
                RoomLightModusType.Night == type ? Resource.Drawable.night : Resource.Drawable.normal;
        }

        public static NonTouchableCircleButtonTypes ConvertToCircleButtonType(RoomLightModusType type)
        {
            // Normal and any mode not listed become Green. Away becomes Red, which
            // ConvertToRoomLightModusType maps back to Away through its final fallback.
            return type == RoomLightModusType.AllOff ? NonTouchableCircleButtonTypes.Grey :
                RoomLightModusType.AllOn == type ? NonTouchableCircleButtonTypes.Orange :
                RoomLightModusType.Away == type ? NonTouchableCircleButtonTypes.Red :
                RoomLightModusType.Dimmed == type ? NonTouchableCircleButtonTypes.Purple :
                RoomLightModusType.Night == type ? NonTouchableCircleButtonTypes.Blue : NonTouchableCircleButtonTypes.Green;
        }
    }
}
