namespace ZentaNor.Client.Common.Infrastructure
{
    /// <summary>
    /// Word, Excel, PowerPoint and Outlook
    /// </summary>
    public enum OfficeApplicationType
    {
        Word,
        Excel,
        PowerPoint,
        Outlook,
        /// <summary>
        /// A separate member with value 4. It is not equal to Outlook.
        /// </summary>
        OUTLOOK
    }

    public enum OfficeApplications
    {
        Word,
        Excel,
        PowerPoint,
        Outlook
    }
}
