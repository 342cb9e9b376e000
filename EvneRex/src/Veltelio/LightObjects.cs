using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Veltelio
{
    /// <summary>
    /// The light modus of a room: its value is the RoomLightModusType number (0 all off, 1 all on,
    /// 2 normal, 3 dimmed, 4 night, 5 away, 6 and up a custom scene). The modus actions switch it;
    /// the Save actions store the lights' present levels into a scene.
    /// </summary>
    public class RoomLightModus : ControllerObject
    {
        public RoomLightModus(long id, string name = null, string friendlyName = null) : base(id, name, friendlyName)
        {
        }

        public ControllerAction AllOnAction { get; set; }
        public ControllerAction AllOffAction { get; set; }
        public ControllerAction NormalAction { get; set; }
        public ControllerAction DimmedAction { get; set; }
        public ControllerAction NightAction { get; set; }
        public ControllerAction AwayAction { get; set; }
        public ControllerAction SaveNormalAction { get; set; }
        public ControllerAction SaveDimmedAction { get; set; }
        public ControllerAction SaveNightAction { get; set; }
        public ControllerAction SaveAwayAction { get; set; }

        public List<CustomLightScene> CustomLightScenes { get; set; } = new List<CustomLightScene>();

        /// <summary>The modus number, -1 until received.</summary>
        public double ImmediateStatusValue => GetDouble(0) ?? -1;

        public RoomLightModusType ImmediateStatus
        {
            get
            {
                var value = ImmediateStatusValue;
                if (value < 0)
                    return RoomLightModusType.Unknown;
                return value >= (int)RoomLightModusType.CustomScene ? RoomLightModusType.CustomScene : (RoomLightModusType)(int)value;
            }
        }

        public override void SetObjectRepository(IObjects objects)
        {
            base.SetObjectRepository(objects);
            foreach (var scene in CustomLightScenes.Where(s => s.CustomSceneAction != null))
                scene.CustomSceneAction.Client = objects;
        }

        public Task AllOnAsync() => RunAsync(AllOnAction);
        public Task AllOffAsync() => RunAsync(AllOffAction);
        public Task NormalAsync() => RunAsync(NormalAction);
        public Task DimmedAsync() => RunAsync(DimmedAction);
        public Task NightAsync() => RunAsync(NightAction);
        public Task AwayAsync() => RunAsync(AwayAction);

        /// <summary>Runs the custom scene at the index of CustomLightScenes.</summary>
        public Task CustomSceneSetAsync(int index) => RunAsync(CustomLightScenes[index].CustomSceneAction);
    }

    /// <summary>
    /// A scene the installer made: the action that sets it, its image, and in Properties the modus
    /// number the room shows while it is on.
    /// </summary>
    public class CustomLightScene
    {
        public ControllerAction CustomSceneAction { get; set; }
        public string ImageName { get; set; }
        public string Properties { get; set; }
    }

    /// <summary>
    /// The stored levels of one light in the scenes normal, dimmed, night and away (values 0 to 3).
    /// </summary>
    public class LightMem : ControllerObject
    {
        public LightMem(long id, string name = null, string friendlyName = null) : base(id, name, friendlyName)
        {
        }

        /// <summary>Writes a scene's level: its arguments are the scene index and the level.</summary>
        public ControllerAction SetAction { get; set; }

        public double? ValueForScene(int scene) => scene >= 0 ? GetDouble(scene) : null;

        public Task SetValueForSceneAsync(int scene, double value) => RunAsync(SetAction, scene, value);
    }

    /// <summary>
    /// A light: its first value is its level (a switch: 1 on, 0 off); Scenes holds its scene levels.
    /// </summary>
    public class GenericLight : ControllerObject
    {
        protected double? ChangingTo;

        public GenericLight(long id, string name = null, string friendlyName = null) : base(id, name, friendlyName)
        {
        }

        public LightMem Scenes { get; set; }

        public override void Set(string name, ControllerObjectType type, bool enabled, int state, ControllerObjectDataState dataState)
        {
            ChangingTo = null;
            base.Set(name, type, enabled, state, dataState);
        }

        protected async Task ChangeAsync(ControllerAction action, double target, params object[] arguments)
        {
            ChangingTo = target;
            await RunAsync(action, arguments).ConfigureAwait(false);
        }
    }

    public class Dimmer : GenericLight
    {
        public Dimmer(long id, string name = null, string friendlyName = null) : base(id, name, friendlyName)
        {
        }

        /// <summary>Sets the level (0 to 100).</summary>
        public SetControllerAction SetAction { get; set; }

        public double? Value => GetDouble(0);

        /// <summary>The level asked for while a change is under way, else the level.</summary>
        public double? ImmediateValue => ChangingTo ?? Value;

        public Task SetAsync(double value) => ChangeAsync(SetAction, value, value);

        public double? ValueForScene(int scene) => Scenes?.ValueForScene(scene);

        public Task SetValueForScene(int scene, double value) => Scenes?.SetValueForSceneAsync(scene, value) ?? Task.CompletedTask;
    }

    public class OnOffSwitch : GenericLight
    {
        public OnOffSwitch(long id, string name = null, string friendlyName = null) : base(id, name, friendlyName)
        {
        }

        public ControllerAction OnAction { get; set; }
        public ControllerAction OffAction { get; set; }
        public OnOffSwitchType OnOffSwitchType { get; set; }

        public OnOffSwitchStatus Status => ToStatus(GetDouble(0));

        public OnOffSwitchStatus ImmediateStatus => ChangingTo != null ? ToStatus(ChangingTo) : Status;

        public Task TurnOnAsync() => ChangeAsync(OnAction, 1);
        public Task TurnOffAsync() => ChangeAsync(OffAction, 0);

        public OnOffSwitchStatus ValueForScene(int scene) => ToStatus(Scenes?.ValueForScene(scene));

        public Task SetValueForScene(int scene, OnOffSwitchStatus status) =>
            Scenes?.SetValueForSceneAsync(scene, status == OnOffSwitchStatus.On ? 1 : 0) ?? Task.CompletedTask;

        static OnOffSwitchStatus ToStatus(double? value) =>
            value == null ? OnOffSwitchStatus.Unknown : value != 0 ? OnOffSwitchStatus.On : OnOffSwitchStatus.Off;
    }
}
