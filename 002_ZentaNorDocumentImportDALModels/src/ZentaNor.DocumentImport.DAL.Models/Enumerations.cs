/*
 * Enumerations stored on the entities: where a session's items are kept, a session's lifecycle
 * state, and each file entry's import state.
 */
namespace ZentaNor.DocumentImport.DAL.Models.Enumerations
{
    public enum SessionItemsStorage
    {
        None,
        Collection,
        File
    }
    
    public enum SessionState
    {
        New,
        ImportInProgress,
        Canceled,
        UploadFinished,
        Done,
        Canceling
    }
    
    /// <summary>
    /// Values are set explicitly and skip 2 and 3, so existing members must keep their numbers.
    /// </summary>
    public enum ImportEntryState
    {
        Undefined = 0,
        Pending = 1,
        StartedUpload = 4,
        Completed = 5,
        Failed = 6,
        InvalidItem = 7,
        Retry = 8,
        Canceled = 9
    }
}
