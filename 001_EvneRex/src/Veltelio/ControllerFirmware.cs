namespace Veltelio
{
    /// <summary>
    /// A controller whose firmware update is followed; IPollCompleted reports the one that failed.
    /// </summary>
    public class ControllerFirmware
    {
    }
}
