/*
 * Firmware callbacks: StartFirmwareUpdating's flag defaults to true when omitted, and a failure
 * names the ControllerFirmware involved.
 */
namespace EvneRex
{
    public interface IUpdatesView
    {
        void StartFirmwareUpdating(bool sendUpdatingToServer = true);

        void FirmwareUpdateFailed(Veltelio.ControllerFirmware FailedController);
    }
}
