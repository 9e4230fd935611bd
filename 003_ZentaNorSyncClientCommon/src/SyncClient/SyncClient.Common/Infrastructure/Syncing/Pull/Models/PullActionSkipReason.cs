/*
 * Enumerates why a pull action can be skipped. Values are implicit and counted from zero in
 * declaration order, so None is 12 and the enum's default value is ItemNotFoundInDatabase, not
 * None.
 */
namespace ZentaNor.SyncClient.Common.Infrastructure.Syncing.Pull.Models
{
    public enum PullActionSkipReason
    {
        ItemNotFoundInDatabase,
        ParentContainerNotFoundInDatabase,
        DestinationContainerNotFoundInDatabase,
        MoveActionToTheSameContainer,
        ContainerNotDeletedDueToNotSyncedContentWithinIt,
        ContainerAlreadyLinked,
        ContainerAlreadyUnlinked,
        ItemNameNotChanged,
        LocalDocumentHasNewerContent,
        DocumentHasLocalNotProcessedChanges,
        RepositoryAlreadyCreated,
        ItemPathTooLong,

        None
    }
}
