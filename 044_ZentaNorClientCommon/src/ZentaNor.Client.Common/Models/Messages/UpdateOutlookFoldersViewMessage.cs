namespace ZentaNor.Client.Common.Models.Messages
{
    /// <summary>
    /// Explorer is typed as object, so receivers must cast it themselves.
    /// </summary>
    public class UpdateOutlookFolderViewMessage
    {
        /// <summary>The Outlook explorer whose folder view is to be updated.</summary>
        public object Explorer { get; set; }
    }
}
