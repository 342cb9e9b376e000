using System;
using System.Threading.Tasks;
using System.Linq;

namespace Veltelio
{
    public class UniversalScheduler : ControllerObject
    {
		/// <summary>
		/// The object repository.
		/// </summary>
		private IObjects _objects;

		/// <summary>
		/// Gets the slots.
		/// </summary>
		/// <value>The slots.</value>
		public UniversalSchedulerSlot[] Slots { get; protected set; } = new UniversalSchedulerSlot[0];
		
		/// <summary>
		/// Initializes a new instance of the <see cref="T:Veltelio.UniversalScheduler"/> class.
		/// </summary>
		/// <param name="id">Identifier.</param>
        public UniversalScheduler(Int64 id, String name = null, String friendlyName = null)
            : base(id, name, friendlyName)
		{
        }

		/// <summary>
		/// Sets one or more values to the engine object.
		/// </summary>
		/// <param name="name">The name of the object</param>
		/// <param name="type">The type of the object</param>
		/// <param name="enabled">Whether or not the object is enabled</param>
		/// <param name="state">Alternative indication of the object state. Used for different purposes for different object types</param>
		/// <param name="dataState">The data state</param>
		/// <param name="values">All values stored in the engine object, excluding state</param>
        public override void Set(string name, ControllerObjectType type, bool enabled, int state, ControllerObjectDataState dataState, object[] values)
		{
			// Values[0] is not a slot, so n values give n - 1 slots; the array is rebuilt only
			// when that count changes.
			if (null == Slots || Slots.Length != values.Length - 1)
			{
				// Existing slot objects are reused by position so references held elsewhere stay
				// valid; new slots get 1-based indexes matching their position in Values.
				Slots = values.Skip(1).Select((v, i) => i < Slots?.Length ? Slots[i] : new UniversalSchedulerSlot(this, i + 1)).ToArray();
			}
			// Slots are resized before base.Set stores the values, so every slot index points into
			// the new values.
			base.Set(name, type, enabled, state, dataState, values);
        }

		/// <summary>
		/// Sets the object repository.
		/// </summary>
		/// <param name="objects">object Collection</param>
		override public void SetObjectRepository(IObjects objects) {
			_objects = objects;
		}

		public async Task SetSlotAsync(UniversalSchedulerSlot slot, IModusType type, WeekDays weekDays, TimeSpan timeOfDay, Boolean isOccupied)
		{
			// Throws NullReferenceException if SetObjectRepository has not yet been called.
			await _objects.SetUniversalSchedulerSlotAsync(slot, type, weekDays, timeOfDay, isOccupied).ConfigureAwait(false);
		}

        public async Task EnableAsync()
        {
            await _objects.SetEnableAsync(this, true).ConfigureAwait(false);
        }

        public async Task DisableAsync()
        {
            await _objects.SetEnableAsync(this, false).ConfigureAwait(false);
        }
    }
}
