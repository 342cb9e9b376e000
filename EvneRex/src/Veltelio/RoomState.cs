/*
 * Maps a controller object's single numeric value onto a room panel state and hands the object
 * repository to its optional reset action.
 */
namespace Veltelio {
	public class RoomState : ControllerObject {
		public RoomState (long id, string name = null, string friendlyName = null) : base (id, name, friendlyName) {
		}

		/// <summary>
		/// Unknown unless there is exactly one whole-number value matching a defined state; 2.5 or
		/// 7 both give Unknown.
		/// </summary>
		public PanelState Status
		{
			get
			{
				if (Values?.Length == 1)
				{
					var value = Values[0];
					if (value is double dblValue)
					{
						// The cast truncates toward zero, so comparing it back to the double
						// detects any fractional part.
						var intValue = (int)dblValue;
						if (dblValue == intValue)
						{
							switch ((PanelState)intValue)
							{
								case PanelState.Unknown:
								case PanelState.Visit:
								case PanelState.DoNotDisturb:
								case PanelState.Cleaning:
								case PanelState.Contagion:
									return (PanelState)intValue;
							}
						}
					}
				}

				return PanelState.Unknown;
			}
		}

		public ControllerAction ResetAction { get; set; }

		public override void SetObjectRepository(IObjects client)
		{
			// Only the reset action receives the client; with no action set the call does nothing.
			if (ResetAction != null)
				ResetAction.Client = client;
		}
	}
}
