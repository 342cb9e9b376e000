/*
 * One callback that hands the implementer a Veltelio.HouseModus.
 */
namespace EvneRex
{
    public interface IHousemodusView
    {
        void OnHousemodusSettingsClick(Veltelio.HouseModus houseModus);
    }
}
