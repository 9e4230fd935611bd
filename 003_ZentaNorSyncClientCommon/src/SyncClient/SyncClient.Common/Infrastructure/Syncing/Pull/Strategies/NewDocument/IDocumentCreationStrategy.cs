/*
 * Creates one new document, given the lock object of its parent container, and returns a string.
 */
namespace ZentaNor.SyncClient.Common.Infrastructure.Syncing.Pull.Strategies.NewDocument
{
    public interface IDocumentCreationStrategy
    {
        string CreateDocument(object parentContainerLock);
    }
}
