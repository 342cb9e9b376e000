using System;
namespace Veltelio
{
	/// <summary>
	/// Subscription expired event arguments.
	/// </summary>
	public class SubscriptionExpiredEventArgs
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="T:Veltelio.SubscriptionExpiredEventArgs"/> class.
		/// </summary>
		/// <param name="isSubscriptionExpired">Is subscription expired.</param>
		/// <param name="mac">Mac.</param>
		public SubscriptionExpiredEventArgs(bool isSubscriptionExpired, string mac)
		{
			// Immutable after construction to callers outside subclasses, because the setters are
			// protected.
			IsSubscriptionExpired = isSubscriptionExpired;
			MacAddress = mac;
		}

		/// <summary>
		/// Gets a value indicating whether this <see cref="T:Veltelio.SubscriptionExpiredEventArgs"/> is subscription expired.
		/// </summary>
		/// <value><c>true</c> if is subscription expired; otherwise, <c>false</c>.</value>
		public Boolean IsSubscriptionExpired { get; protected set; }

		/// <summary>
		/// Gets the mac address.
		/// </summary>
		/// <value>The mac address.</value>
		public String MacAddress { get; protected set; }
	}
}
