/*
 * Logging contract with one string-message method for each severity: plain, info, error, warning
 * and debug.
 */
namespace Veltelio.ControllerLogger
{
    public interface IControllerLogger
    {
        void LogMessage(string message);
        void LogInfo(string message);
        void LogError(string message);
        void LogWarning(string message);
        void LogDebug(string message);
    }
}
