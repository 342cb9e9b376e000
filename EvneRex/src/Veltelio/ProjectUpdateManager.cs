using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Veltelio.UnityWebService.Client;

namespace Veltelio
{
    /// <summary>
    /// Follows the firmware update of the project's controllers and the project rebuild after it:
    /// loads each controller's firmware state, starts the updates, polls them and tells the
    /// delegate (an IPollCompleted held weakly) how they go.
    /// </summary>
    public class ProjectUpdateManager
    {
        private static readonly TimeSpan PollPeriod = TimeSpan.FromSeconds(5);
        private readonly Token _token;
        private readonly Project _project;
        private readonly WebClient _webClient;
        private readonly MultiplexingControllerClient _client;

        /// <summary>The client's connection tells when an updated controller is online again.</summary>
        public ProjectUpdateManager(Token token, Project project, MultiplexingControllerClient client)
        {
            _token = token;
            _project = project;
            _client = client;
            _webClient = new WebClient(token.Hostname, null, false, null, ProjectData.Logger);
        }

        /// <summary>A WeakReference to the IPollCompleted that is told about the progress.</summary>
        public WeakReference Delegate { get; set; }

        /// <summary>The controllers with their firmware; null until CheckForUpdatesAsync has run.</summary>
        public List<ControllerFirmware> ControllersFirmwares { get; private set; }

        /// <summary>The status of each controller, in the same order, and last the project's rebuild.</summary>
        public List<UpdateStatus> FriendlyStatus { get; private set; } = new List<UpdateStatus> { UpdateStatus.None };

        public bool IsFirmwareUpdating { get; private set; }

        public bool IsProjectRebuildNeeded => _project.RebuildAdvice.HasValue && _project.RebuildAdvice != ProjectRebuildAdvice.NotNeeded;

        private IPollCompleted Listener => Delegate?.Target as IPollCompleted;

        public async Task CheckForUpdatesAsync()
        {
            var firmwares = new List<ControllerFirmware>();
            foreach (var controller in _project.ProjectControllers ?? new List<ProjectController>())
                firmwares.Add(new ControllerFirmware(controller, await _webClient.GetFirmwareAsync(_token, controller.ControllerId.ToString()).ConfigureAwait(false)));
            ControllersFirmwares = firmwares;
            // UpdateState is that of the last update, which may have ended long ago: a check reads an ended update as none in progress.
            FriendlyStatus = firmwares.Select(f => f.Firmware?.UpdateState == FirmwareUpdateState.InProgress ? UpdateStatus.UpdatingFirmware : NotUpdating(f)).Append(UpdateStatus.None).ToList();
        }

        public int HowManyPendingUpdate() =>
            (ControllersFirmwares?.Count(NeedsUpdate) ?? 0) + (IsProjectRebuildNeeded ? 1 : 0);

        public bool HasSc1Controller() => ControllersFirmwares?.Any(c => c.GetControllerType() == ControllerModel.SC1) == true;

        public bool AnyErrorOnController() =>
            FriendlyStatus.Take(FriendlyStatus.Count - 1).Any(s => s == UpdateStatus.Error || s == UpdateStatus.UpdatingFirmwareFailure || s == UpdateStatus.FirmwareGracePeriodElapsed);

        /// <summary>
        /// Starts the update of every controller that needs one and polls them until all are done;
        /// then AllControllersUpdated is called (UpdateFailed for each one that failed).
        /// </summary>
        public async Task StartUpdatingAsync(CancellationToken cancellationToken = default)
        {
            IsFirmwareUpdating = true;
            try
            {
                var pending = ControllersFirmwares.Where(NeedsUpdate).ToList();
                foreach (var firmware in pending)
                    await _webClient.StartFirmwareUpdateAsync(_token, firmware.Controller.ControllerId.ToString()).ConfigureAwait(false);
                while (pending.Any())
                {
                    await Task.Delay(PollPeriod, cancellationToken).ConfigureAwait(false);
                    foreach (var firmware in pending.ToList())
                    {
                        firmware.Firmware = await _webClient.GetFirmwareAsync(_token, firmware.Controller.ControllerId.ToString()).ConfigureAwait(false);
                        FriendlyStatus[ControllersFirmwares.IndexOf(firmware)] = Status(firmware) == UpdateStatus.UpdatingFirmwareSuccess && IsControllerOnline
                            ? UpdateStatus.ControllerOnline : Status(firmware);
                        if (firmware.Firmware.UpdateState == FirmwareUpdateState.CompleteFailure)
                            Listener?.UpdateFailed(firmware);
                        if (firmware.Firmware.UpdateState == FirmwareUpdateState.CompleteSuccess || firmware.Firmware.UpdateState == FirmwareUpdateState.CompleteFailure)
                            pending.Remove(firmware);
                    }
                    Listener?.PollCompleted();
                }
            }
            finally
            {
                IsFirmwareUpdating = false;
            }
            Listener?.AllControllersUpdated();
        }

        /// <summary>Asks the web service to rebuild the project for the new firmware.</summary>
        public async Task RebuildProject()
        {
            FriendlyStatus[FriendlyStatus.Count - 1] = UpdateStatus.RebuildingProject;
            try
            {
                await _webClient.RebuildProjectAsync(_token, _project.Id).ConfigureAwait(false);
                FriendlyStatus[FriendlyStatus.Count - 1] = UpdateStatus.Updated;
            }
            catch (Exception)
            {
                FriendlyStatus[FriendlyStatus.Count - 1] = UpdateStatus.RebuildingProjectFailure;
                throw;
            }
        }

        private bool IsControllerOnline =>
            _client?.ConnectionLastState == MultiplexingClientConnectionState.ConnectedLocal || _client?.ConnectionLastState == MultiplexingClientConnectionState.ConnectedRemote;

        private static bool NeedsUpdate(ControllerFirmware firmware) =>
            firmware.Firmware != null && firmware.Firmware.UpdateAdvice != FirmwareUpdateAdvice.NotNeeded;

        private static UpdateStatus Status(ControllerFirmware firmware)
        {
            switch (firmware.Firmware?.UpdateState)
            {
                case FirmwareUpdateState.InProgress: return UpdateStatus.UpdatingFirmware;
                case FirmwareUpdateState.CompleteSuccess: return UpdateStatus.UpdatingFirmwareSuccess;
                case FirmwareUpdateState.CompleteFailure: return UpdateStatus.UpdatingFirmwareFailure;
                default: return NotUpdating(firmware);
            }
        }

        private static UpdateStatus NotUpdating(ControllerFirmware firmware) =>
            NeedsUpdate(firmware) ? UpdateStatus.NotStarted : UpdateStatus.FirmwareUpToDate;
    }
}
