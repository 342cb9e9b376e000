/*
 * One callback that hands the implementer a Veltelio.GoogleTimer instance.
 */
namespace EvneRex
{
    public interface ICalendarView
    {
        void OnCalendarExpandClick(Veltelio.GoogleTimer googleTimer);
    }
}
