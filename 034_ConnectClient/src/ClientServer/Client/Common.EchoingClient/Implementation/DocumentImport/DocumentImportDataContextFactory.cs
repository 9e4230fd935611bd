/*
 * Hands out LiteDB-backed document import data contexts that each borrow a connection from a
 * shared connector and give it back on disposal. Every GetDataContext call takes a fresh
 * connection through GetConnection, and the private subclass hands that connection back in Dispose
 * before base disposal runs.
 */
namespace ZentaNor.Client.DocumentImport
{
    using Dal.ConnectionManagement.Interfaces;
    using ZentaNor.DocumentImport.DAL.LiteDB;
    using ZentaNor.DocumentImport.DAL.LiteDB.Interfaces;
    using EnsureThat;
    using global::LiteDB;

    public class DocumentImportDataContextFactory : IDocumentImportDataContextFactory
    {
        private readonly IDataBaseConnector<ILiteDatabase> dbConnector;

        public DocumentImportDataContextFactory(IDataBaseConnector<ILiteDatabase> dbConnector)
        {
            this.dbConnector = Ensure.Any.IsNotNull(dbConnector, nameof(dbConnector));
        }

        public IDocumentImportDataContext GetDataContext()
        {
            // The caller owns the returned context and must dispose it, or the connection release
            // in Dispose does not run.
            return new DocumentImportDataContextInternal(dbConnector);
        }

        private class DocumentImportDataContextInternal : DocumentImportDataContext
        {
            private readonly IDataBaseConnector<ILiteDatabase> dbConnector;

            public DocumentImportDataContextInternal(IDataBaseConnector<ILiteDatabase> dbConnector) : base(dbConnector.GetConnection(), false)
            {
                this.dbConnector = dbConnector;
            }

            /// <inheritdoc />
            protected override void Dispose(bool disposing)
            {
                // Database is the connection given to the base constructor; it is passed back to
                // the connector first, then the base context disposes.
                dbConnector.ReleaseConnectionIfNeeded(Database);
                base.Dispose(disposing);
            }
        }
    }
}
