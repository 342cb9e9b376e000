using System;
using System.Linq;
using System.Threading.Tasks;

namespace Veltelio
{
    public enum BlindsModusType
    {
        Unknown = -1,
        Open = 0,
        Close = 1
    }

    public enum BlindsType
    {
        Simple,
        Motorized
    }

    public class Blinds : ControllerObject
    {
        public Blinds(long id, string name = null, string friendlyName = null) : base(id, name, friendlyName)
        {
        }
    }

    public class BlindsLightSensor : ControllerObject
    {
        public BlindsLightSensor(long id, string name = null, string friendlyName = null) : base(id, name, friendlyName)
        {
        }
    }
}
