namespace ZentaNor.Client.Common.Infrastructure
{
    /// <summary>
    /// Indicates whether Network is connected or disconnected.
    /// </summary>
    public enum OfflineModeNotification
    {
        /// <summary>
        /// Values are implicit, from None 0 to Both 3. The type is not marked as flags.
        /// </summary>
        None,
        Restored,
        Lost,
        Both
    }
}
