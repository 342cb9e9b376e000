namespace EvneRex
{
    /// <summary>
    /// What the running debug log was started for.
    /// </summary>
    public enum LoggingType
    {
        None,
        Support,
        Console
    }
}
