using System;
namespace Veltelio
{
	/// <summary>
	/// Universal schduler slot.
	/// </summary>
	public class UniversalSchedulerSlot
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="T:Veltelio.UniversalSchedulerSlot"/> class.
		/// </summary>
		/// <param name="scheduler">Scheduler.</param>
		/// <param name="index">Index.</param>
		public UniversalSchedulerSlot(UniversalScheduler scheduler, Int32 index)
		{
			Scheduler = scheduler;
			Index = index;
		}

		/// <summary>
		/// Gets the scheduler.
		/// </summary>
		/// <value>The scheduler.</value>
		public UniversalScheduler Scheduler { get; protected set; }

		/// <summary>
		/// Gets the index.
		/// </summary>
		/// <value>The index.</value>
		public Int32 Index { get; protected set; } // 1-based index

		/// <summary>
		/// Gets the time of day.
		/// </summary>
		/// <value>The time of day.</value>
		public TimeSpan? TimeOfDay
		{
			get
			{
				// Every getter returns null when there are no values, the index is out of range,
				// or the entry is not a boxed Int32.
				if (null == Scheduler.Values)
				{
					return null;
				}

				Int32 indexAdjusted = Index;
				// Index is 1-based because Values[0] is not a slot, so it is used without
				// subtracting one.
				if ((Index < Scheduler.Values.Length) && Scheduler.Values[indexAdjusted] is Int32)
				{
					Int32 val = (Int32)Scheduler.Values[indexAdjusted];
					// Bits 8 to 19 hold minutes after midnight; for example 0x0005A810 gives 0x5A8
					// = 1448 minutes.
					return TimeSpan.FromMinutes(((val >> 8) & 0xFFF));
				}
				else
				{
					return null;
				}
			}
		}

		/// <summary>
		/// Gets the week days such as monday, tuesday..., Or every day 
		/// </summary>
		/// <value>The week days.</value>
		public WeekDays? WeekDays
		{
			get
			{
				if (null == Scheduler.Values)
				{
					return null;
				}

				Int32 indexAdjusted = Index;
				if ((Index < Scheduler.Values.Length) && Scheduler.Values[indexAdjusted] is Int32)
				{
					Int32 val = (Int32)Scheduler.Values[indexAdjusted];
					// Weekday flags are the bits from 20 upward; a negative word keeps its sign
					// through the arithmetic shift.
					return (WeekDays)(val >> 20);
				}
				else
				{
					return null;
				}
			}
		}

		/// <summary>
		/// Gets the raw type of the modus.
		/// </summary>
		/// <value>The type of the raw modus.</value>
		public Int32? RawModusType
		{
			get
			{
				if (null == Scheduler.Values)
				{
					return null;
				}

				Int32 indexAdjusted = Index;
				if ((Index < Scheduler.Values.Length) && Scheduler.Values[indexAdjusted] is Int32)
				{
					Int32 val = (Int32)Scheduler.Values[indexAdjusted];
					// Bits 4 to 7 hold the modus type, in the range 0 to 15; for example 0x35
					// gives 3.
					return (val >> 4) & 0xF;
				}
				else
				{
					return null;
				}
			}
		}

		/// <summary>
		/// Gets a value indicating whether this <see cref="T:Veltelio.UniversalSchedulerSlot"/> is occupied.
		/// </summary>
		/// <value><c>true</c> if is occupied; otherwise, <c>false</c>.</value>
		public Boolean? IsOccupied
		{
			get
			{
				if (null == Scheduler.Values)
				{
					return null;
				}

				Int32 indexAdjusted = Index;
				if ((Index < Scheduler.Values.Length) && Scheduler.Values[indexAdjusted] is Int32)
				{
					Int32 val = (Int32)Scheduler.Values[indexAdjusted];
					// Any nonzero value in the low four bits counts as occupied.
					return (val & 0xF) != 0;
				}
				else
				{
					return null;
				}
			}
		}
	}
}
