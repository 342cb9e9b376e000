/*
 * Records a zone together with its parent, its depth and whether it has children. All values are
 * fixed by the constructor because the setters are private.
 */
namespace EvneRex
{
    public class ZoneNavigation
    {
        public Veltelio.Zone zone { get; private set; }
        public Veltelio.Zone parent { get; private set; }
        public int depth { get; private set; }
        public bool hasChildrens { get; private set; }

        public ZoneNavigation(Veltelio.Zone zone, int depth, bool hasChildrens, Veltelio.Zone parent)
        {
            this.zone = zone;
            this.depth = depth;
            this.hasChildrens = hasChildrens;
            this.parent = parent;
        }
    }
}
