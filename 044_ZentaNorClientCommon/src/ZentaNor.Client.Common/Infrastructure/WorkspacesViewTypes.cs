namespace ZentaNor.Client.Common.Infrastructure
{
    /// <summary>
    /// Values are explicit, so reordering leaves SummaryView at 0 and ListView at 1.
    /// </summary>
    public enum WorkspacesViewTypes
    {
        /// <summary>
        /// Shows aggregated data from the directory by parent attribute.
        /// </summary>
        SummaryView = 0,

        /// <summary>
        /// Shows a list of parent attribute(s) with the name of sub attribute(s) and aggregated data from the Directory.
        /// </summary>
        ListView = 1
    }
}
