using Newtonsoft.Json;
using JsonSubTypes;
using Veltelio.UnityWebService.Client;

namespace Veltelio
{
    /// <summary>
    /// The members have no explicit values, so they number 0..11 in declaration order; reordering
    /// them changes stored or compared values.
    /// </summary>
    public enum UpdateStatus
    {
        NotStarted,
        UpdatingFirmware,
        UpdatingFirmwareFailure,
        UpdatingFirmwareSuccess,
        FirmwareGracePeriodElapsed,
        ControllerOnline,
        RebuildingProject,
        RebuildingProjectFailure,
        Updated,
        Error,
        None,
        FirmwareUpToDate
    };


}
