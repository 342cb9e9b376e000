using Veltelio;

namespace EvneRex
{
    /// <summary>
    /// One memory element of a custom tile: the controller object it shows, the element type and
    /// the views that show it.
    /// </summary>
    public class CustomTileParameters
    {
        public ControllerObject ControllerObject { get; set; }

        public TileElementSetup.ElementType Type { get; set; }

        public object MemoryView { get; set; }

        public string StoredValue1 { get; set; }
    }
}
