/*
 * Describes alarm validity modes and reads them from controller values. Status turns a single
 * whole number into a mode, and GetAlarmValidTimeProperties unpacks a packed start or end time
 * from the linked AlarmValidTime.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;

namespace Veltelio {
	public enum AlarmValidModeTypes
	{
		Unknown = -1,
		
		Alarm = 0,
		
		Time = 1,
		
		Irel = 2,
		
		None = 3,
		
		/// <summary>
		/// Parallel
		/// </summary>
		Parallel = 4,
		
		/// <summary>
		/// Or
		/// </summary>
		Or = 5,
	}

	public class AlarmValidMode : ControllerObject {
		public AlarmValidMode (long id, string name = null, string friendlyName = null) : base (id, name, friendlyName) {
		}

		public AlarmValidTime AlarmValidTime { get; set; }

		/// <summary>
		/// Whole numbers from -1 to 4 map to a mode; fractions, other numbers, non-double values or
		/// a value count other than one give null.
		/// </summary>
		public AlarmValidModeTypes? Status
		{
			get
			{
				if (Values?.Length == 1)
				{
					var value = Values[0];
					if (value is double dblValue)
					{
						var intValue = (int)dblValue;
						if (dblValue == intValue)
						{
							var alarmValidModeTypes = (AlarmValidModeTypes)intValue;
							if (alarmValidModeTypes >= AlarmValidModeTypes.Unknown && alarmValidModeTypes <= AlarmValidModeTypes.Parallel)
								return (AlarmValidModeTypes)intValue;
						}
					}
				}
				
				return null;
			}
		}

		public Dictionary<string, int> GetAlarmValidTimeProperties(bool isStart)
		{
			var result = new Dictionary<string, int>();
			if (AlarmValidTime?.Values?.Length > 2)
			{
				// Index 1 holds the start and index 2 the end, and fewer than three values give
				// null. The hex digits split 2/3/1/1: 0x0105A21 gives weekday 1, minutes 90
				// (0x05A), state 2 and mode 1.
				var value = Convert.ToString((int)AlarmValidTime.Values[isStart ? 1 : 2], 16).PadLeft(7, '0');
				
				// Values with fewer hex digits, such as a weekday below 0x10, are padded with
				// leading zeros; values with more digits fail this length test and give null.
				if (value.Length == 7)
				{
					try
					{
						result["weekday"] = int.Parse(value.Substring(0, 2), System.Globalization.NumberStyles.HexNumber);
						result["minutes"] = int.Parse(value.Substring(2, 3), System.Globalization.NumberStyles.HexNumber);
						result["state"] = int.Parse(value.Substring(5, 1), System.Globalization.NumberStyles.HexNumber);
						result["mode"] = int.Parse(value.Substring(6, 1), System.Globalization.NumberStyles.HexNumber);
						return result;
					}
					catch
					{
						// Ignore
					}
				}
			}

			return null;
		}
	}
}
