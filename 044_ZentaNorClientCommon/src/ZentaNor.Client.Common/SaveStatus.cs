/*
 * Save states numbered by position; None is 0 and the default.
 */
namespace ZentaNor.Client.Common.Models
{
    public enum SaveStatus
    {
        None,
        Uploaded,
        Failed,
        Queued,
        Uploading,
        Backup
    }
}
