namespace ZentaNor.LorsaZa.Common.Enums
{
    /// <summary>
    /// How a request to the LorsaZa application or the ZentaNor platform ended.
    /// </summary>
    public enum RequestResultStatus
    {
        Success,
        Unauthorized
    }

    /// <summary>
    /// Who may read an item filed from Outlook: a private item (Outlook sensitivity other than normal) is filed privately.
    /// </summary>
    public enum FileAccess
    {
        Public,
        Private
    }
}
