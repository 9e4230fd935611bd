/*
 * Folder cleaner that can also remove one tracked document of type T.
 */
namespace ZentaNor.Client.Common.Interfaces
{
    public interface IFolderWithTrackedDocumentsCleaner<T>: IFolderCleaner
    {
        void RemoveDocument(T documentToRemove);
    }
}
