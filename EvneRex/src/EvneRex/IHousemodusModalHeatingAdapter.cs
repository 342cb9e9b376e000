/*
 * One callback pairing an integer zone position with a HeatModusSettingStatus value.
 */
namespace EvneRex
{
    public interface IHousemodusModalHeatingAdapter
    {
        void OnHeatingItemClicked(int zonePosition, Veltelio.HeatModusSettingStatus immediateValue);
    }
}
