/*
 * One callback that hands the implementer a Veltelio.HeatingHouseModus.
 */
namespace EvneRex
{
    public interface IHeatingmodusView
    {
        void OnHeatingmodusExpandClick(Veltelio.HeatingHouseModus heatingHouseModus);
    }
}
