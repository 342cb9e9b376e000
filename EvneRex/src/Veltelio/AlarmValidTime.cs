/*
 * Controller object with no members of its own; AlarmValidMode reads its raw values.
 */
namespace Veltelio {
	public class AlarmValidTime : ControllerObject {
		public AlarmValidTime (long id, string name = null, string friendlyName = null) : base (id, name, friendlyName) {
		}
	}
}
