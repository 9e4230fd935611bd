namespace ZentaNor.Logger.Enums
{
    /// <summary>
    /// The levels that ILogger writes at.
    /// </summary>
    public enum LogLevel
    {
        Trace,
        Debug,
        Info,
        Error
    }
}
