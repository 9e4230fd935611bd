using LiteDB;
using ZentaNor.Client.Dal.ConnectionManagement.Interfaces;
using ZentaNor.DocumentUploader.DAL.LiteDB.Interfaces;

namespace ZentaNor.DocumentUploader.DAL.LiteDB
{
    /// <summary>
    /// Data contexts of the uploader over the client's local database, taken from and given back to its connector,
    /// as the client's DocumentImportDataContextFactory does for document import.
    /// </summary>
    public class DocumentUploaderDataContextFactory : IDocumentUploaderDataContextFactory
    {
        readonly IDataBaseConnector<ILiteDatabase> dbConnector;

        public DocumentUploaderDataContextFactory(IDataBaseConnector<ILiteDatabase> dbConnector)
        {
            this.dbConnector = dbConnector;
        }

        public IDocumentUploaderDataContext GetDataContext()
        {
            return new ConnectorDataContext(dbConnector);
        }

        class ConnectorDataContext : DocumentUploaderDataContext
        {
            readonly IDataBaseConnector<ILiteDatabase> dbConnector;

            public ConnectorDataContext(IDataBaseConnector<ILiteDatabase> dbConnector)
                : base(dbConnector.GetConnection(), false)
            {
                this.dbConnector = dbConnector;
            }

            protected override void Dispose(bool disposing)
            {
                dbConnector.ReleaseConnectionIfNeeded(Database);
                base.Dispose(disposing);
            }
        }
    }
}
