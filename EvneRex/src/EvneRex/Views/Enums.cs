/*
 * Four view enums: lock state, management category, circle button colours and rehashing progress
 * states. None sets explicit values, so each member's value is its declared position, counting
 * from zero.
 */
using Android.Widget;

namespace EvneRex.Views
{
    public enum LockViewType
    {
        Locked,
        Unlocked
    }

    public enum ManagementType
    {
        Blinds,
        Lights,
        Thermostat
    }

    public enum NonTouchableCircleButtonTypes
    {
        Orange,
        Green,
        Purple,
        Blue,
        Red,
        Grey,
        Empty
    }

    public enum RehashingViewState
    {
        Loading,
        ProjectUpdating,
        DownloadingChanges,
        StillDownloadingChanges,
        ProjectUpdateSuccess,
        ProjectUpdateFail,
        ProjectNoRebuild
    }
}
