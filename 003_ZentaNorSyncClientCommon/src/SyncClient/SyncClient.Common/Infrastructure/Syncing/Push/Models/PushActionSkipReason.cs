/*
 * Enumerates why a push action can be skipped. Values are implicit from zero, so None sits at 15
 * in the middle and the enum's default is ItemNotFoundInDatabase. Inserting a member above None
 * would renumber it and every member after it.
 */
namespace ZentaNor.SyncClient.Common.Infrastructure.Syncing.Push.Models
{
    public enum PushActionSkipReason
    {
        ItemNotFoundInDatabase,
        ItemNotFoundOnFileSystem,
        ItemNotLinkedWithServer,
        ParentContainerNotFoundInDatabase,
        ParentContainerNotLinkedWithServer,
        ParentContainerNotSynced,
        ItemIsHidden,
        ItemIsSystemFile,
        ItemIsShortcut,
        ItemIsTemporaryOfficeFile,
        ItemIsDesktopIniFile,
        ItemAlreadySynced,
        DocumentIsUpToDate,
        ItemExistsOnFileSystem,
        ContainerSyncListIsFull,
        None,
        MoveFromUndoChangeAfterMove,
        MoveFolderAlreadyExists,
        ThereAreFilesInTargetFolder,
        ItemForPermanentlyRenameIsNull,
        ItemCanNotBeRenamedPermanently,
    }
}
