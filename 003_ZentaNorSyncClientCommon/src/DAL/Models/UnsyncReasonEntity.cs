namespace ZentaNor.SyncClient.Common.DAL.Models
{
    /// <summary>
    /// None is 0, the default. Values are implicit, so new reasons belong at the end to keep stored
    /// numbers stable.
    /// </summary>
    public enum UnsyncReasonEntity
    {
        None,
        ExceedingMaxAllowedSize,
        UnableToCreateDocumentCopyDueToPathLimit,
        ZeroByteFile,
        //the document has not final state (WORKING on AddinCheckIn and/or PrepareForCheckIn and/or PreCheckIn events)
        DocumentUnofficialVersionCopy,
        //document is locked
        DocumentLocked
    }
}
