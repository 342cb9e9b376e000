/*
 * Controller object holding a reset action, which receives the object repository client when one
 * is set.
 */
namespace Veltelio {
	public class DefaultSetting : ControllerObject {
		public DefaultSetting (long id, string name = null, string friendlyName = null) : base (id, name, friendlyName) {
		}

		public ControllerAction ResetAction { get; set; }

		public override void SetObjectRepository(IObjects client)
		{
			if (ResetAction != null)
				ResetAction.Client = client;
		}
	}
}
