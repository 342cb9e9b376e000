using System;
using System.Linq;
using System.Threading.Tasks;

namespace Veltelio
{
    /// <summary>
    /// Object type codes as the controller sends them in SSN/RSN lines; they equal the web service's DeviceType codes.
    /// </summary>
    public enum ControllerObjectType
    {
        Text = 1,
        Timer = 4,
        Thermostat = 7,
        TemperatureSensor = 10,
        Delay = 13,
        Memory = 23,
        IO = 28,
        MemoryString = 31,
        ExternalThermostat = 34
    }

    [Flags]
    public enum ControllerObjectDataState
    {
        None = 0,
        Requested = 1,
        Received = 2,
        ReceivedAppTimestamp = 4,
        Changing = 8
    }

    public class UpdateEventArgs : EventArgs
    {
    }

    /// <summary>
    /// One object of the home controller, known by its id; its name, type, enabled flag, state and
    /// values come from the SSN/RSN lines, and every Set raises Update.
    /// </summary>
    public class ControllerObject
    {
        public ControllerObject(long id, string name = null, string friendlyName = null)
        {
            Id = id;
            Name = name;
            FriendlyName = friendlyName;
        }

        public long Id { get; protected set; }
        public string Name { get; protected set; }
        public string FriendlyName { get; set; }
        public ControllerObjectType Type { get; set; }
        public bool Enabled { get; protected set; }
        public int State { get; protected set; }
        public ControllerObjectDataState DataState { get; set; }
        public object[] Values { get; protected set; }
        /// <summary>Place in its zone's lists, from the project data.</summary>
        public int DisplayOrder { get; set; }

        public event UpdateEventHandler Update;

        public virtual void Set(string name, ControllerObjectType type, bool enabled, int state, ControllerObjectDataState dataState)
        {
            Name = name;
            Type = type;
            Enabled = enabled;
            State = state;
            // A new state from the controller ends a change that was waiting for it.
            DataState = dataState & ~ControllerObjectDataState.Changing;
            OnUpdate();
        }

        public virtual void Set(string name, ControllerObjectType type, bool enabled, int state, ControllerObjectDataState dataState, object[] values)
        {
            Values = values;
            Set(name, type, enabled, state, dataState);
        }

        public virtual void Set(string name, ControllerObjectType type, bool enabled, int state, ControllerObjectDataState dataState, object value)
        {
            Set(name, type, enabled, state, dataState, new[] { value });
        }

        /// <summary>
        /// Hands the repository to every ControllerAction property that is set.
        /// </summary>
        public virtual void SetObjectRepository(IObjects objects)
        {
            foreach (var property in GetType().GetProperties().Where(p => typeof(ControllerAction).IsAssignableFrom(p.PropertyType) && p.CanRead))
            {
                if (property.GetValue(this) is ControllerAction action)
                    action.Client = objects;
            }
        }

        /// <summary>
        /// Runs the action, marking the object as changing until its new state arrives; a missing action does nothing.
        /// </summary>
        protected async Task RunAsync(ControllerAction action, params object[] arguments)
        {
            if (action == null)
                return;
            DataState |= ControllerObjectDataState.Changing;
            try
            {
                await action.InvokeAsync(arguments).ConfigureAwait(false);
            }
            catch
            {
                DataState &= ~ControllerObjectDataState.Changing;
                throw;
            }
        }

        protected void OnUpdate()
        {
            Update?.Invoke(this, new UpdateEventArgs());
        }

        /// <summary>
        /// The value at the index as a double, whether it came as an int or a double; null when absent.
        /// </summary>
        protected double? GetDouble(int index)
        {
            if (Values == null || index >= Values.Length)
                return null;
            switch (Values[index])
            {
                case double d:
                    return d;
                case int i:
                    return i;
                default:
                    return null;
            }
        }
    }

    /// <summary>
    /// A controller object read as one number, e.g. a memory holding a temperature; NaN until received.
    /// </summary>
    public class ControllerValue : ControllerObject
    {
        public ControllerValue(long id, string name = null, string friendlyName = null) : base(id, name, friendlyName)
        {
        }

        public double Value => GetDouble(0) ?? double.NaN;
    }
}
