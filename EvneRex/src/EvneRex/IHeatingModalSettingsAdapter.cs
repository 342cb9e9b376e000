/*
 * Paired touch callbacks: the stop call carries a position and a double value, the start call
 * carries nothing.
 */
namespace EvneRex
{
    public interface IHeatingModalSettingsAdapter
    {
        void StopTrackingTouch(int position, double value);

        void StartTrackingTouch();
    }
}
