/*
 * Enumerates the actions a sync context menu item can carry, from login and links to check-in,
 * deletion and long name renaming.
 */
namespace ZentaNor.SyncClient.Common.Infrastructure.Models
{
	public enum NdSyncContextMenuActionType
	{
		Login,
		GetItemLink,
		ShowContainerOnWeb,
		ShowDocumentUsingInlineViewerOnWeb,
		CheckInDocument,
		CheckOutDocument,
		SyncItemNow,
		CreateNewVersion,
		Delete,
        LongNameRename
	}
}
