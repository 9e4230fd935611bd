namespace ZentaNor.Client.Common.DocumentUploaderIntegration
{
    using Dal.ConnectionManagement.Interfaces;
    using ZentaNor.DocumentUploader.DAL.LiteDB;
    using ZentaNor.DocumentUploader.DAL.LiteDB.Interfaces;
    using EnsureThat;
    using global::LiteDB;

    /// <summary>
    /// Data contexts of the multipart uploader on the client's shared LiteDB connection (the twin of DocumentImportDataContextFactory).
    /// </summary>
    public class DocumentUploaderDataContextFactory : IDocumentUploaderDataContextFactory
    {
        private readonly IDataBaseConnector<ILiteDatabase> dbConnector;

        public DocumentUploaderDataContextFactory(IDataBaseConnector<ILiteDatabase> dbConnector)
        {
            this.dbConnector = Ensure.Any.IsNotNull(dbConnector, nameof(dbConnector));
        }

        public IDocumentUploaderDataContext GetDataContext()
        {
            return new DocumentUploaderDataContextInternal(dbConnector);
        }

        private class DocumentUploaderDataContextInternal : DocumentUploaderDataContext
        {
            private readonly IDataBaseConnector<ILiteDatabase> dbConnector;

            public DocumentUploaderDataContextInternal(IDataBaseConnector<ILiteDatabase> dbConnector) : base(dbConnector.GetConnection(), false)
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
