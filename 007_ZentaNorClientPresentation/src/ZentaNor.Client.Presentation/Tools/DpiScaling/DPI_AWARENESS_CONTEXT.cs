namespace ZentaNor.Client.Presentation.Tools.DpiScaling
{
    /// <summary>
    /// The DPI awareness contexts of a thread (the pseudo handles Windows defines for them).
    /// </summary>
    public enum DPI_AWARENESS_CONTEXT
    {
        DPI_AWARENESS_CONTEXT_UNAWARE = -1,
        DPI_AWARENESS_CONTEXT_SYSTEM_AWARE = -2,
        DPI_AWARENESS_CONTEXT_PER_MONITOR_AWARE = -3,
        DPI_AWARENESS_CONTEXT_PER_MONITOR_AWARE_V2 = -4
    }
}
