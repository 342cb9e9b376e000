/*
 * Translates between house-mode and light or heat status enums, the positions used by spinners,
 * and the localized labels those spinners show. The constructor builds two label arrays once from
 * the context's string resources. The position methods use fixed index orders that must match
 * those arrays. The name lookups compare a selected label against the arrays to get the enum back.
 * Unmatched inputs fall back to Home, index 0, or NoChange with its last index.
 */
using System;
using Veltelio;
using Uri = Android.Net.Uri;

namespace EvneRex
{
    public class HousemodusHelper
    {
        /// <summary>
        /// Light status labels. Index order 0 to 7 is what GetStatusItemPosition returns and what
        /// GetStatusItemByName compares against, so reordering entries means changing both methods.
        /// </summary>
        public string[] statuses;
        /// <summary>
        /// Heat status labels. Their order matches GetStatusItemPositionHeat (0 Comfort, 1 Saving,
        /// 2 FrostProtection, 3 NoChange) and GetStatusItemByNameHeat.
        /// </summary>
        public string[] heatStatuses;

        public HousemodusHelper(Android.Content.Context context)
        {
            statuses = new string[] {
                                    context.GetString(Resource.String.StatusOff),
                                    context.GetString(Resource.String.StatusOn),
                                    context.GetString(Resource.String.StatusComfort),
                                    context.GetString(Resource.String.action_dimmed),
                                    context.GetString(Resource.String.scheduler_event_night),
                                    context.GetString(Resource.String.scheduler_event_away),
                                    context.GetString(Resource.String.StatusScheduler),
                                    context.GetString(Resource.String.NoChange)
                                    };

            heatStatuses = new string[] {
                                        context.GetString(Resource.String.ActionComfort),
                                        context.GetString(Resource.String.StatusSavings),
                                        context.GetString(Resource.String.StatusFrostProtection),
                                        context.GetString(Resource.String.NoChange)
                                        };
        }

        /// <summary>
        /// Spinner position to mode type: 0 Home, 1 Night, 2 Away, 3 Vacation. Any other position,
        /// including a negative one, gives Home. This is the inverse of GetSettingsTypePosition.
        /// </summary>
        public static ModusSettingType GetHouseModusSettingsType(int position)
        {
            switch (position)
            {
                case 0:
                    return ModusSettingType.Home;
                case 1:
                    return ModusSettingType.Night;
                case 2:
                    return ModusSettingType.Away;
                case 3:
                    return ModusSettingType.Vacation;
                default:
                    return ModusSettingType.Home;
            }
        }

        /// <summary>
        /// Inverse of GetHouseModusSettingsType. An unlisted type gives 0, so converting it back
        /// yields Home rather than the original value.
        /// </summary>
        public static int GetSettingsTypePosition(ModusSettingType type)
        {
            switch (type)
            {
                case ModusSettingType.Home:
                    return 0;
                case ModusSettingType.Night:
                    return 1;
                case ModusSettingType.Away:
                    return 2;
                case ModusSettingType.Vacation:
                    return 3;
                default:
                    return 0;
            }
        }

        /// <summary>
        /// In maps to Home, and any HouseModusType not listed keeps the initial Home as well.
        /// </summary>
        public static ModusSettingType ConvertToSettingsType(HouseModusType selectedHouseModusType)
        {
            ModusSettingType result = ModusSettingType.Home;
            switch (selectedHouseModusType)
            {
                case HouseModusType.Away:
                    result = ModusSettingType.Away;
                    break;
                case HouseModusType.Night:
                    result = ModusSettingType.Night;
                    break;
                case HouseModusType.Vacation:
                    result = ModusSettingType.Vacation;
                    break;
                case HouseModusType.In:
                    result = ModusSettingType.Home;
                    break;
            };
            return result;
        }

        /// <summary>
        /// Uses exact string equality against the localized labels, checked in array order, so if
        /// two labels were identical the earlier one wins. Text matching none of the first seven
        /// entries, including the NoChange label at index 7, returns NoChange.
        /// </summary>
        public LightModusSettingStatus GetStatusItemByName(string status)
        {
            if (status == statuses[0])
                return LightModusSettingStatus.Off;
            else if (status == statuses[1])
                return LightModusSettingStatus.On;
            else if (status == statuses[2])
                return LightModusSettingStatus.Normal;
            else if (status == statuses[3])
                return LightModusSettingStatus.Dimmed;
            else if (status == statuses[4])
                return LightModusSettingStatus.Night;
            else if (status == statuses[5])
                return LightModusSettingStatus.Away;
            else if (status == statuses[6])
                return LightModusSettingStatus.Scheduler;
            return LightModusSettingStatus.NoChange;
        }

        /// <summary>
        /// Gives the index into statuses for a status. For example, Dimmed gives 3. The default 7
        /// is the NoChange entry and also covers any unlisted value.
        /// </summary>
        public int GetStatusItemPosition(LightModusSettingStatus status)
        {
            switch (status)
            {
                case LightModusSettingStatus.Off:
                    return 0;
                case LightModusSettingStatus.On:
                    return 1;
                case LightModusSettingStatus.Normal:
                    return 2;
                case LightModusSettingStatus.Dimmed:
                    return 3;
                case LightModusSettingStatus.Night:
                    return 4;
                case LightModusSettingStatus.Away:
                    return 5;
                case LightModusSettingStatus.Scheduler:
                    return 6;
                default:
                    return 7;
            }
        }

        /// <summary>
        /// Same matching rule as GetStatusItemByName, over the first three heat labels only.
        /// Anything else, including the label at index 3, returns NoChange.
        /// </summary>
        public HeatModusSettingStatus GetStatusItemByNameHeat(string status)
        {
            if (status == heatStatuses[0])
                return HeatModusSettingStatus.Comfort;
            else if (status == heatStatuses[1])
                return HeatModusSettingStatus.Saving;
            else if (status == heatStatuses[2])
                return HeatModusSettingStatus.FrostProtection;
            return HeatModusSettingStatus.NoChange;
        }

        /// <summary>
        /// The default 3 is the NoChange label's index and also covers unlisted values, so the
        /// result is always a valid heatStatuses index.
        /// </summary>
        public static int GetStatusItemPositionHeat(HeatModusSettingStatus status)
        {
            switch (status)
            {
                case HeatModusSettingStatus.Comfort:
                    return 0;
                case HeatModusSettingStatus.Saving:
                    return 1;
                case HeatModusSettingStatus.FrostProtection:
                    return 2;
                default:
                    return 3;
            }
        }
    }
}
