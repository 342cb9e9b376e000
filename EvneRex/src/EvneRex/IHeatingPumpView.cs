/*
 * One callback that hands the implementer a Veltelio.HeatingPump.
 */
namespace EvneRex
{
    public interface IHeatingPumpView
    {
        void OnHeatingPumpExpandClick(Veltelio.HeatingPump heatingPump);
    }
}
