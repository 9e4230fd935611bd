/*
 * Session states with aliases: InProgress equals Uploading (1), InFinalization equals Canceling
 * (2), and Finalized equals Finalizing (3).
 */
namespace ZentaNor.DocumentImport.Contracts.Enumerations
{
    public enum ImportSessionState
    {
        ReadyToUpload,
        Uploading,
        Canceling,
        Finalizing,
        Completed,
        InProgress = Uploading,
        InFinalization = Canceling,
        Finalized = Finalizing
    }
}
