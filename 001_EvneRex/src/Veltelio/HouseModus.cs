using System;
using System.Linq;
using System.Threading.Tasks;

namespace Veltelio
{
    public class HouseModus : ControllerObject
    {
        public HouseModus(long id, string name = null, string friendlyName = null) : base(id, name, friendlyName)
        {
        }
    }

    public class HouseModusLightSetting : ControllerObject
    {
        public HouseModusLightSetting(long id, string name = null, string friendlyName = null) : base(id, name, friendlyName)
        {
        }
    }

    public class HouseModusHeatSetting : ControllerObject
    {
        public HouseModusHeatSetting(long id, string name = null, string friendlyName = null) : base(id, name, friendlyName)
        {
        }
    }
}
