using System.Collections.Generic;
using LiteDB;
using ZentaNor.Client.Dal.ConnectionManagement.Interfaces;
using ZentaNor.DocumentImport.DAL.Models;
using ZentaNor.DocumentUploader.DAL.Models;

namespace ZentaNor.Tests.Import
{
    // LiteDB 5 builds the mapping of an entity type on its first use and lets other threads read it half built:
    // the mappings the import and upload tests use are built here once, before their threads run, with the enums
    // stored as numbers as the client's database connector has them.
    public static class LiteDbMappings
    {
        private static readonly object SyncObject = new object();
        private static BsonMapper global;

        public static BsonMapper Global
        {
            get
            {
                lock (SyncObject)
                {
                    if (global == null)
                    {
                        BsonMapper.Global.EnumAsInteger = true;
                        // Each sample fills its nested lists and objects, so the mappings of those
                        // member types are built as well as the entity's own.
                        foreach (var entity in new object[]
                        {
                            new DocumentImportSessionEntity { ProfileAttributes = new List<ProfileAttribute> { new ProfileAttribute() }, DocumentImportSessionReport = new List<DocumentImportSessionReportRecord> { new DocumentImportSessionReportRecord() } },
                            new FileSystemEntryEntity { FileProperties = new FileProperties(), EmailProperties = new EmailProperties(), Errors = { new ImportError() } },
                            new SplunkLogEntity(), new UploadEntity(), new PartEntity()
                        })
                        {
                            // Only the mapping built as a side effect is wanted; the document is
                            // thrown away.
                            BsonMapper.Global.ToDocument(entity.GetType(), entity);
                        }

                        // This is assigned only after every mapping is built, and the lock makes
                        // later callers wait until then.
                        global = BsonMapper.Global;
                    }

                    return global;
                }
            }
        }
    }

    // The client's connector to its local database, on a database the test opened.
    public class LocalConnector : IDataBaseConnector<ILiteDatabase>
    {
        private readonly ILiteDatabase database;

        public LocalConnector(ILiteDatabase database)
        {
            this.database = database;
        }

        public ILiteDatabase GetConnection() => database;

        /// <summary>
        /// Nothing to release: the database belongs to the test that opened it.
        /// </summary>
        public void ReleaseConnectionIfNeeded(ILiteDatabase connection)
        {
        }
    }
}
