/*
 * Supplies data contexts, which callers dispose after each use.
 */
namespace ZentaNor.DocumentUploader.DAL.LiteDB.Interfaces
{
    public interface IDocumentUploaderDataContextFactory
    {
        IDocumentUploaderDataContext GetDataContext();
    }
}
