using System;
namespace Veltelio
{
	/// <summary>
	/// Sonos player.
	/// </summary>
	public class SonosPlayer
	{
		/// <summary>
		/// Gets or sets the ip.
		/// </summary>
		/// <value>The ip.</value>
		public String IP { get; set; }

		/// <summary>
		/// Gets or sets the uuid.
		/// </summary>
		/// <value>The uuid.</value>
		public String Uuid { get; set; }

		/// <summary>
		/// Gets or sets the house identifier.
		/// </summary>
		/// <value>The house identifier.</value>
		public String HouseId { get; set; }
		
		/// <summary>
		/// Gets or sets the name.
		/// </summary>
		/// <value>The name.</value>
		public String Name { get; set; }

		/// <summary>
		/// Gets or sets the zone identifier.
		/// </summary>
		/// <value>The zone identifier.</value>
		public Guid ZoneId { set; get; }

		/// <summary>
		/// Determines whether this instance is empty.
		/// </summary>
		/// <returns><c>true</c> if this instance is empty; otherwise, <c>false</c>.</returns>
		public Boolean IsEmpty()
		{
			// The player counts as unbound exactly when no zone is assigned, meaning ZoneId is
			// Guid.Empty.
			if (ZoneId != Guid.Empty) { return false; }
			return true;
		}
	}
}
