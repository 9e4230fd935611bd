/*
 * Enumerates save and upload states from None (0) through Recovered (24); Started is an alias for
 * Uploading (4), so both compare equal and ToString may show either name.
 */
namespace ZentaNor.Client.Common.Contracts.Models
{
    public enum SaveStatus
    {
        None,
        Uploaded,
        Failed,
        Queued,
        Uploading,
        FinalizingMultipartUpload,
        Changed,
        Created,
        Done,
        Error,
        False,
        Locked,
        NeedToBeUploaded,
        NewFile,
        Padding,
        PostProcessing,
        Reset,
        SaveInProcess,
        Saved,
        True,
        UploadFailed,
        View,
        WaitingForCompleteUploadNotification,
        WaitingForConnections,
        Recovered,
        Started = Uploading
    }
}
