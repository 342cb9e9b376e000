using System;
using System.Linq;
using System.Threading.Tasks;

namespace Veltelio
{
    public class HeatingPump : ControllerObject
    {
        public HeatingPump(long id, string name = null, string friendlyName = null) : base(id, name, friendlyName)
        {
        }
    }
}
