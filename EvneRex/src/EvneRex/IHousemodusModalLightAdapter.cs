/*
 * One callback pairing an integer zone position with a LightModusSettingStatus value.
 */
namespace EvneRex
{
    public interface IHousemodusModalLightAdapter
    {
        void OnLightItemClicked(int zonePosition, Veltelio.LightModusSettingStatus immediateValue);
    }
}
