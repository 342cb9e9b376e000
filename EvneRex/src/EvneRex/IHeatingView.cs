/*
 * One callback that hands the implementer a Veltelio.HeatingHouseGroup.
 */
namespace EvneRex
{
    public interface IHeatingView
    {
        void OnHeatingSettingsClick(Veltelio.HeatingHouseGroup heatingHouseGroup);
    }
}
