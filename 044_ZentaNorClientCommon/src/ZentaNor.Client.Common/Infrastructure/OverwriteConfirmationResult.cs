/*
 * Enumeration of user choices when a save would overwrite an existing item.
 */
namespace ZentaNor.Client.Common.Infrastructure
{
    public enum OverwriteConfirmationResult
    {
        New,
        Replace,
        Cancel,
        NewForceFoldering
    }
}
