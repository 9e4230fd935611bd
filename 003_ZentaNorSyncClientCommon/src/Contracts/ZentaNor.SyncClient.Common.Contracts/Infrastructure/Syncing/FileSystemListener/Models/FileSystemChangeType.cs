/*
 * The values match the Win32 FILE_ACTION codes 1 to 5, so an action field from
 * FILE_NOTIFY_INFORMATION can be cast straight to this enum.
 */
namespace ZentaNor.SyncClient.Common.Infrastructure.Syncing.FileSystemListener.Models
{
    public enum FileSystemChangeType
    {
        FILE_ACTION_ADDED = 0x00000001,
        FILE_ACTION_REMOVED = 0x00000002,
        FILE_ACTION_MODIFIED = 0x00000003,
        FILE_ACTION_RENAMED_OLD_NAME = 0x00000004,
        FILE_ACTION_RENAMED_NEW_NAME = 0x00000005
    }
}
