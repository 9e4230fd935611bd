/*
 * An opened document with a settable identifier and path, a lookup of its current path, and a
 * close callback.
 */
namespace ZentaNor.SyncClient.Common.Infrastructure.Syncing.OpenedDocumentsManager.Models
{
    public interface IOpenedDocument
    {
        string DocumentId { get; set; }
        string FileFullPath { get; set; }

        string GetActualFileFullPath();
        void OnCloseAction();
    }
}
