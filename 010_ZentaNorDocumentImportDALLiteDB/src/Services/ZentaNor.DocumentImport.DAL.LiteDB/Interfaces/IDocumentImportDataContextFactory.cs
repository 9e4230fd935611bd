/*
 * Hands out document import data contexts; the interface fixes no lifetime.
 */
namespace ZentaNor.DocumentImport.DAL.LiteDB.Interfaces
{
    public interface IDocumentImportDataContextFactory
    {
        IDocumentImportDataContext GetDataContext();
    }
}
