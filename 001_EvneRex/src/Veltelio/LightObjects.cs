using System;
using System.Linq;
using System.Threading.Tasks;

namespace Veltelio
{
    public class RoomLightModus : ControllerObject
    {
        public RoomLightModus(long id, string name = null, string friendlyName = null) : base(id, name, friendlyName)
        {
        }
    }

}
