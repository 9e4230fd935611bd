namespace ZentaNor.Client.AddIn
{
    /// <summary>
    /// The message that describes the source of conflicting settings.
    /// </summary>
    public class SettingsConflict
    {
        /// <summary>
        /// PageOptions of the setting that causes the conflict; no constructor sets it.
        /// </summary>
        public PageOptions Source { get; set; }
        /// <summary>
        /// Unset until assigned, so readers must allow a null description.
        /// </summary>
        public string SourceDescription { set; get; }
    }
}
