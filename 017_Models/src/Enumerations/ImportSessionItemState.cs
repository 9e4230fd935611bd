/*
 * Per-item upload states; New is 0 and so is the default.
 */
namespace ZentaNor.DocumentImport.Contracts.Enumerations
{
    public enum ImportSessionItemState
    {
        New,
        Uploading,
        Uploaded,
        Failed,
        Canceled,
        InvalidItem
    }
}
