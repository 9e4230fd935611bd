/*
 * Adds removal of a single tracked document to a folder cleaner; T is contravariant.
 */
namespace ZentaNor.Client.Common.Contracts.Interfaces;

public interface IFolderWithTrackedDocumentsCleaner<in T> : IFolderCleaner
{
    void RemoveDocument(T documentToRemove, bool forceRemove = false, bool forceEchoRecordRemove = false);
}
