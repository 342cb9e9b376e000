/*
 * Connects an AutomationActivity to a lazily created SetupSonos and serves as that object's
 * ISonosDelegate. Each operation reads the current project and token from ProjectData.Global and
 * silently does nothing when a needed one is missing. Discovery hands back control through a
 * stored completion that runs on the client's DeviceDiscovery event, after which the handler
 * unsubscribes itself. Errors reported by SetupSonos surface through the activity's OnError, and a
 * successful save shows a toast.
 */
using Android.OS;
using AndroidX.Fragment.App;
using AndroidX.RecyclerView.Widget;
using EvneRex;
using Veltelio;
using Veltelio.UnityWebService.Client;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading.Tasks;

namespace EvneRex
{
    public class SonosHelper: ISonosDelegate
    {
        private AutomationActivity _activity;
        private SetupSonos _setupSonos;
        /// <summary>
        /// Only one pending completion is held; a later StartDiscoveryAsync call replaces an
        /// earlier one.
        /// </summary>
        private Action _startDiscoveryCompletion = null;

        /// <summary>
        /// Built on first access from the activity's _client, so that client must exist before any
        /// Sonos operation runs.
        /// </summary>
        public SetupSonos SetupSonos
        {
            get
            {
                if (_setupSonos == null)
                {
                    _setupSonos = new SetupSonos(_activity._client, this);
                }
                return _setupSonos;
            }
        }

        public SonosHelper(AutomationActivity activity)
        {
            _activity = activity;
        }

        /// <summary>
        /// Runs and clears the stored completion, then detaches this handler so later discovery
        /// events do not reach it.
        /// </summary>
        private void OnDeviceDiscovery(object sender, ControllerClient.DeviceDiscoveryEventArgs e)
        {
            _startDiscoveryCompletion?.Invoke();
            _startDiscoveryCompletion = null;
            _activity._client.DeviceDiscovery -= OnDeviceDiscovery;
        }

        /// <summary>
        /// Maps each zone to its SonosAux controller objects, leaving out zones with none; without
        /// a project the dictionary is empty.
        /// </summary>
        public Dictionary<Zone, List<SonosAux>> GetAllBoundSonos()
        {
            Dictionary<Zone, List<SonosAux>> zonesSonos = new Dictionary<Zone, List<SonosAux>>();
            Project project =  ProjectData.Global.Project;
            if(project != null)
            {
                foreach (var key in project.Zones)
                {
                    List<SonosAux> aux = key.Value.ControllerObjects.OfType<SonosAux>().ToList();
                    if (aux?.Count > 0)
                    {
                        zonesSonos.Add(key.Value, aux);
                    }
                }
            }
            

            return zonesSonos;
        }

        public async Task PlaySoundOnUnboundSonosAsync(int indexOfPlayer)
        {
            Project project = ProjectData.Global.Project;
            if (project != null)
            {
                await SetupSonos.PlaySoundOnUnboundSonos(indexOfPlayer, project).ConfigureAwait(false);
            }
        }

        /// <summary>
        /// No completion is passed, so the caller gets no result from this removal.
        /// </summary>
        public void RemoveDeviceFromMedia(Guid zoneId)
        {
            var token = ProjectData.Global.Token;
            var project = ProjectData.Global.Project;
            if (project != null && token != null)
            {
                SetupSonos.RemoveDeviceFromMedia(
                    project,
                    token,
                    zoneId,
                    null
                );
            }
        }

        /// <summary>
        /// When token or project is missing the completion is never invoked.
        /// </summary>
        public async Task LoadProjectSetupAsync(Action<ApiException> completion)
        {
            Token token = ProjectData.Global.Token;
            Project project = ProjectData.Global.Project;
            if (token != null && project != null)
            {
                await SetupSonos.GetProjectSetupAsync(project, token, completion).ConfigureAwait(false);
            }
        }

        public async Task StartDiscoveryAsync(Action completion)
        {
            _startDiscoveryCompletion = completion;
            // Subscribes before StartDiscovery runs so an event raised during that call is not
            // missed.
            _activity._client.DeviceDiscovery += OnDeviceDiscovery;
            await SetupSonos.StartDiscovery().ConfigureAwait(false);
        }

        /// <summary>
        /// The position must index SetupSonos.UnboundPlayers and zoneId must exist in
        /// project.Zones; neither is checked here, and without project or token the completion is
        /// not called.
        /// </summary>
        public void AddDevice(int unboundPlayerPosition, Guid zoneId, List<RadioChannel> selectedChannels, Action<ApiException> completion)
        {
            Token token = ProjectData.Global.Token;
            Project project = ProjectData.Global.Project;
            if (project != null && token != null)
            {
                SonosPlayer player = SetupSonos.UnboundPlayers[unboundPlayerPosition];
                Zone zone = project.Zones[zoneId];
                SetupSonos.AddDeviceToMedia(
                    token,
                    project,
                    player,
                    zone,
                    selectedChannels,
                    completion
                );
            }
        }

        /// <summary>
        /// Passes oldZoneId and the zone looked up by zoneId to UpdateDeviceByZoneIdInMedia; zoneId
        /// must exist in project.Zones, and the completion is skipped when project or token is
        /// missing.
        /// </summary>
        public void UpdateDevice(Guid oldZoneId, Guid zoneId, List<RadioChannel> selectedChannels, Action<ApiException> completion)
        {
            Token token = ProjectData.Global.Token;
            Project project = ProjectData.Global.Project;
            if (project != null && token != null)
            {
                Zone zone = project.Zones[zoneId];
                SetupSonos.UpdateDeviceByZoneIdInMedia(
                    token,
                    project,
                    oldZoneId,
                    zone,
                    selectedChannels,
                    completion
                );
            }
        }

        #region ISonosDelegate
        public void DevicesFound()
        {
            
        }

        public void DevicesNotFound()
        {
            
        }

        /// <summary>
        /// Access errors show the no_sends_available string; other errors pass their exception
        /// message to the activity.
        /// </summary>
        public void NoAccessError()
        {
            _activity.OnError(_activity.GetString(Resource.String.no_sends_available));
        }

        public void OtherError(Exception e)
        {
            _activity.OnError(e.Message);
        }

        public void MediaSavedToServer()
        {
            Utils.ShowToast(_activity, Resource.String.update_sonos_player_success);
        }
        #endregion
    }
}
