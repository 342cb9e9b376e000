using System;
using Veltelio.UnityWebService.Client;

namespace Veltelio
{
    /// <summary>
    /// A controller whose firmware update is followed; IPollCompleted reports the one that failed.
    /// </summary>
    public class ControllerFirmware
    {
        public ControllerFirmware(ProjectController controller, GetControllerFirmwareResponse firmware)
        {
            Controller = controller;
            Firmware = firmware;
        }

        public ProjectController Controller { get; }

        public GetControllerFirmwareResponse Firmware { get; set; }

        /// <summary>The upload progress in percent, 0..100.</summary>
        public int FriendlyUploadProgress => Math.Max(0, Math.Min(100, Firmware?.UploadProgress ?? 0));

        public string GetControllerName() => string.IsNullOrWhiteSpace(Controller.Name) ? Controller.SerialNumber : Controller.Name;

        public ControllerModel GetControllerType() => Controller.Model ?? ControllerModel.Unknown;
    }
}
