using System;
using System.Collections.Generic;
using System.Linq;

namespace Veltelio
{
	/// <summary>
	/// Universal rule extensions.
	/// </summary>
	public static class UniversalRuleExtensions
	{
		/// <summary>
		/// Splits the time.
		/// </summary>
		/// <returns>The time.</returns>
		/// <param name="rule">Rule.</param>
		public static String[] SplitTime(this UniversalRule rule)
		{
			// Throws if rule.Days is null; it returns null when every entry is null or whitespace.
			return SplitTimeSub(rule.Days);
		}

		/// <summary>
		/// Splits the time.
		/// </summary>
		/// <returns>The time.</returns>
		/// <param name="rule">Rule.</param>
		/// <param name="slots">Slots.</param>
		public static String[] SplitTime(this UniversalRule rule, List<String> slots)
		{
			// The rule itself is ignored; only the given slots list is read.
			return SplitTimeSub(slots);
		}

		/// <summary>
		/// Splits the time sub.
		/// </summary>
		/// <returns>The time sub.</returns>
		/// <param name="slots">Slots.</param>
		private static String[] SplitTimeSub(List<String> slots)
		{
			// The first entry that is not blank wins, and it is split on ':'; for example "07:30"
			// gives ["07", "30"].
			String data = slots.FirstOrDefault(d => false == String.IsNullOrWhiteSpace(d));
			return data?.Split(':');
		}
	}

	/// <summary>
	/// Universal rule.
	/// </summary>
	public class UniversalRule
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="T:Veltelio.UniversalRule"/> class.
		/// </summary>
		/// <param name="modusType">Modus type.</param>
		/// <param name="_slots">Slots.</param>
		public UniversalRule(IModusType modusType, List<String> _slots)
		{
			// Every rule gets a fresh random Id; Index -1 means no slot is assigned yet.
			Id = System.Guid.NewGuid().ToString();
			ModusType = modusType;
			Days = _slots;
			Index = -1;
		}

		/// <summary>
		/// Gets or sets the identifier.
		/// </summary>
		/// <value>The identifier.</value>
		public String Id { get; set; }

		/// <summary>
		/// Gets or sets the type of the modus.
		/// </summary>
		/// <value>The type of the modus.</value>
		public IModusType ModusType { get; set; }

		/// <summary>
		/// Gets or sets the days.
		/// </summary>
		/// <value>The days.</value>
		public List<String> Days { get; set; }

		/// <summary>
		/// Gets or sets the index.
		/// </summary>
		/// <value>The index.</value>
		public Int32 Index { get; set; }
	}
}
