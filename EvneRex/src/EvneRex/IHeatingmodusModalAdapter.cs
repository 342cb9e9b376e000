/*
 * One method receiving a Veltelio.HeatingHouseGroup; its signature matches the one in
 * IHeatingmodusModalView.
 */
namespace EvneRex
{
    public interface IHeatingmodusModalAdapter
    {
        void ExpandHeatingModalFromHeatingmodus(Veltelio.HeatingHouseGroup heatingHouseGroup);
    }
}
