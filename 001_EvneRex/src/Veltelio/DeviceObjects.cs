using System;
using System.Linq;
using System.Threading.Tasks;

namespace Veltelio
{
    public class MacroControllerObjectAction : ControllerObject
    {
        public MacroControllerObjectAction(long id, string name = null, string friendlyName = null) : base(id, name, friendlyName)
        {
        }
    }

    public class BinaryInput : ControllerObject
    {
        public BinaryInput(long id, string name = null, string friendlyName = null) : base(id, name, friendlyName)
        {
        }
    }

    public class MeterReader : ControllerObject
    {
        public MeterReader(long id, string name = null, string friendlyName = null) : base(id, name, friendlyName)
        {
        }
    }

    public class CarCharger : ControllerObject
    {
        public CarCharger(long id, string name = null, string friendlyName = null) : base(id, name, friendlyName)
        {
        }
    }

    public class SonosAux : ControllerObject
    {
        public SonosAux(long id, string name = null, string friendlyName = null) : base(id, name, friendlyName)
        {
        }
    }

    public class Tuner : ControllerObject
    {
        public Tuner(long id, string name = null, string friendlyName = null) : base(id, name, friendlyName)
        {
        }
    }

    public class AppleTV : ControllerObject
    {
        public AppleTV(long id, string name = null, string friendlyName = null) : base(id, name, friendlyName)
        {
        }
    }

    public class Camera : ControllerObject
    {
        public Camera(long id, string name = null, string friendlyName = null) : base(id, name, friendlyName)
        {
        }
    }

    public class GoogleTimer : ControllerObject
    {
        public GoogleTimer(long id, string name = null, string friendlyName = null) : base(id, name, friendlyName)
        {
        }
    }

    public class SunRise : ControllerObject
    {
        public SunRise(long id, string name = null, string friendlyName = null) : base(id, name, friendlyName)
        {
        }
    }

    public class SunSet : ControllerObject
    {
        public SunSet(long id, string name = null, string friendlyName = null) : base(id, name, friendlyName)
        {
        }
    }

    public class CustomTileMacro : ControllerObject
    {
        public CustomTileMacro(long id, string name = null, string friendlyName = null) : base(id, name, friendlyName)
        {
        }
    }
}
