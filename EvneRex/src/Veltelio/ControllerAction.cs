using System.Threading.Tasks;

namespace Veltelio
{
    /// <summary>
    /// An action (macro) of the home controller, known by its id. It runs through the object
    /// repository that SetObjectRepository of its owner hands in as Client.
    /// </summary>
    public class ControllerAction
    {
        public ControllerAction(int id, string name = null)
        {
            Id = id;
            Name = name;
        }

        public int Id { get; protected set; }
        public string Name { get; set; }
        public string FriendlyName { get; set; }
        public string Image { get; set; }
        [Newtonsoft.Json.JsonIgnore] // the link, not kept with a stored action
        public IObjects Client { get; set; }

        public virtual async Task InvokeAsync(params object[] arguments)
        {
            await Client.InvokeAsync(this, arguments).ConfigureAwait(false);
        }

        public async Task InvokeStateAsync(int state)
        {
            await Client.InvokeStateAsync(this, state).ConfigureAwait(false);
        }
    }

    /// <summary>
    /// An action that writes a value into the memory ValueId and then runs the action RealActionMemory.
    /// </summary>
    public class SetControllerAction : ControllerAction
    {
        public SetControllerAction(int id, int valueId, int realActionMemory, string name = null) : base(id, name)
        {
            ValueId = valueId;
            RealActionMemory = realActionMemory;
        }

        public int ValueId { get; protected set; }
        public int RealActionMemory { get; protected set; }

        public async Task InvokeAsync(double value)
        {
            await Client.InvokeAsync(this, value).ConfigureAwait(false);
        }
    }
}
