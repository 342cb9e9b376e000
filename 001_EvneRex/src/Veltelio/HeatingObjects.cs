using System;
using System.Linq;
using System.Threading.Tasks;

namespace Veltelio
{
    public class HeatingHouseGroup : ControllerObject
    {
        public HeatingHouseGroup(long id, string name = null, string friendlyName = null) : base(id, name, friendlyName)
        {
        }
    }

    public class Thermostat : ControllerObject
    {
        public Thermostat(long id, string name = null, string friendlyName = null) : base(id, name, friendlyName)
        {
        }
    }

    public class ThermostatModusSettings : ControllerObject
    {
        public ThermostatModusSettings(long id, string name = null, string friendlyName = null) : base(id, name, friendlyName)
        {
        }
    }

    public class ZoneWarning : ControllerObject
    {
        public ZoneWarning(long id, string name = null, string friendlyName = null) : base(id, name, friendlyName)
        {
        }
    }
}
