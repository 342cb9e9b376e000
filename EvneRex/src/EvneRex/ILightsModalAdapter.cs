/*
 * Start and stop touch callbacks, each naming the affected ControllerObject.
 */
namespace EvneRex
{
    public interface ILightsModalAdapter
    {
        void StartTrackingTouch(Veltelio.ControllerObject light);

        void StopTrackingTouch(Veltelio.ControllerObject light);
    }
}
