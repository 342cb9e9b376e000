/*
 * Controls the air flow mode: SetAsync sends a new numeric mode through SetAction, and a static
 * helper turns raw values into the AirFlowModusType that AirFlow.Status reports.
 */
using System;
using System.Threading.Tasks;

namespace Veltelio {
	public class AirFlowModus : ControllerObject {
		/// <summary>
		/// Target of the change in progress, restored if sending fails.
		/// </summary>
		double _changingTo;

		public AirFlowModus (long id, string name = null, string friendlyName = null) : base (id, name, friendlyName) {
		}

		public AirFlow AirFlow { get; set; }
		public ControllerAction NormalAction { get; set; }
		public ControllerAction DimmedAction { get; set; }
		public ControllerAction NightAction { get; set; }
		public ControllerAction AwayAction { get; set; }
		public ControllerAction AllOnAction { get; set; }
		public ControllerAction AllOffAction { get; set; }
		public ControllerAction SaveAction { get; set; }
		public SetControllerAction SetAction { get; set; }

		/// <summary>
		/// Values below 1 become 0, and others round to whole numbers: 0.4 gives 0 and 2.6 gives 3.
		/// The Changing flag is set before the call; on failure the old target comes back, the flag
		/// is cleared and the exception is rethrown.
		/// </summary>
		public async Task SetAsync(double value)
		{
			var oldChangingTo = _changingTo;
			value = value < 1 ? 0 : Math.Round(value, 0);
			_changingTo = value;
			DataState |= ControllerObjectDataState.Changing;
			try
			{
				await SetAction.InvokeAsync(value).ConfigureAwait(false);
			}
			catch
			{
				_changingTo = oldChangingTo;
				DataState &= ~ControllerObjectDataState.Changing;
				throw;
			}
		}

		internal static AirFlowModusType GetAirFlowModusTypeFromRawValue(double rawValue)
		{
			// The cast truncates, so 2.9 counts as 2 and gives Normal; 6 to 17 are custom scenes,
			// and anything else, such as -1 or 18, is Unknown.
			switch ((int)rawValue)
			{
				case 0:
					return AirFlowModusType.AllOff;
				case 1:
					return AirFlowModusType.AllOn;
				case 2:
					return AirFlowModusType.Normal;
				case 3:
					return AirFlowModusType.Dimmed;
				case 4:
					return AirFlowModusType.Night;
				case 5:
					return AirFlowModusType.Away;
				case 6:
				case 7:
				case 8:
				case 9:
				case 10:
				case 11:
				case 12:
				case 13:
				case 14:
				case 15:
				case 16:
				case 17:
					return AirFlowModusType.CustomScene;
			}

			return AirFlowModusType.Unknown;
		}

		/// <summary>
		/// Passes the client to every action that is set, skipping null ones.
		/// </summary>
		public override void SetObjectRepository(IObjects client)
		{
			if (NormalAction != null)
				NormalAction.Client = client;

			if (DimmedAction != null)
				DimmedAction.Client = client;

			if (NightAction != null)
				NightAction.Client = client;

			if (AwayAction != null)
				AwayAction.Client = client;

			if (AllOnAction != null)
				AllOnAction.Client = client;

			if (AllOffAction != null)
				AllOffAction.Client = client;

			if (SetAction != null)
				SetAction.Client = client;

			if (SaveAction != null)
				SaveAction.Client = client;
		}
	}
}
