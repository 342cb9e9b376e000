/*
 * Holds the air flow mode names, an AirFlow object that maps its single raw value to a mode, and a
 * logger that writes level-tagged lines to the console.
 */
namespace Veltelio {
	public enum AirFlowModusType
	{
		Unknown,
		AllOff,
		AllOn,
		Normal,
		Dimmed,
		Night,
		Away,
		CustomScene
	}

	public class AirFlow : ControllerObject {
		public AirFlow (long id, string name = null, string friendlyName = null) : base (id, name, friendlyName) {
		}

		/// <summary>
		/// Unknown unless there is exactly one value and it is a double; 3.0 maps to Dimmed.
		/// </summary>
		public AirFlowModusType Status
		{
			get
			{
				if (Values?.Length == 1 && Values[0] is double rawValue)
					return AirFlowModus.GetAirFlowModusTypeFromRawValue(rawValue);
				return AirFlowModusType.Unknown;
			}
		}
	}

	/// <summary>
	/// LogMessage is written with the INFO tag.
	/// </summary>
	internal class ControllerLoggerImplementation : ControllerLogger.IControllerLogger
        {
            public void LogMessage(string message) => LogInfo(message);
            public void LogInfo(string message) => WriteMessage("INFO: " + message);
            public void LogError(string message) => WriteMessage("ERROR: " + message);
            public void LogWarning(string message) => WriteMessage("WARNING: " + message);
            public void LogDebug(string message) => WriteMessage("DEBUG: " + message);

            private void WriteMessage(string message)
            {
                System.Console.WriteLine(message);
            }
        }
}
