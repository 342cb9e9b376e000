/*
 * One callback that passes a house-mode flag plus a scheduler, light sensor, zone and blinds type
 * together.
 */
namespace EvneRex
{
    public interface IBlindsView
    {
        void OnBlindsExpandClick(
            bool houseMode,
            Veltelio.UBlindsScheduler scheduler,
            Veltelio.BlindsLightSensor lightSensor,
            Veltelio.Zone zone,
            Veltelio.BlindsType blindsType);
    }
}
