/*
 * Same single HeatingHouseGroup method as IHeatingmodusModalAdapter, so one class can satisfy
 * both.
 */
namespace EvneRex
{
    public interface IHeatingmodusModalView
    {
        void ExpandHeatingModalFromHeatingmodus(Veltelio.HeatingHouseGroup heatingHouseGroup);
    }
}
