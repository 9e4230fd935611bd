/*
 * Copies existing document data into the status tables, using rows from DocumentEchoInfoes joined
 * by id to NdDocumentEchoInfoes. Up reads those rows into memory first. It then queues one
 * DocumentStatusInfoes insert per distinct document id, followed by one DocumentVersionStatuses
 * insert per joined row. Each insert is a literal SQL string built from escaped values, traced and
 * then passed to Sql, so the statements run in the order they were queued. Down is empty, so a
 * rollback leaves the copied rows in place.
 */
namespace ZentaNor.Client.Dal.Migrations
{
    using System;
    using System.Data.Common;
    using System.Data.Entity.Migrations;
    using System.IO;
    using System.Linq;
    using Models;
    using Utils;

    public partial class GenerateInformationForNotificationArea : DbMigration
    {
        /// <summary>
        /// Documents are grouped by id for the status rows. For example, two joined rows for
        /// document "A" with AccessedUtcTicks 100 and 250 give one status row with updatedUtcTicks
        /// 250, while name and identifier come from the first row of the group.
        /// </summary>
        public override void Up()
        {
            // The migration's runtime type, used only to tag trace messages.
            var migrationId = GetType();

            // Columns are read by position, so the select list must keep the order the ordinals
            // below expect. Text columns go through GetStringFromDbReader, which turns NULL into
            // an empty string, while the GetInt32 and GetInt64 reads need non-NULL values.
            // FileName strips the extension from n.filename, and Extention comes from the local
            // file name, so "report.docx" gives "docx".
            var documentVersionInfoList =
                EchoingStorage.ExecuteReader(
                    "SELECT d.LocalFileName, d.id, n.identifier, n.filename, d.version, d.stateValue,  d.writeTimeTicks, d.backupWriteTicks, d.userid, d.modifiedUtcTicks, d.backupFIleName, d.AccessedUtcTicks from DocumentEchoInfoes as d inner join NdDocumentEchoInfoes as n on d.id = n.id ",
                    (reader) => new
                    {
                        LocalFileName = GetStringFromDbReader(reader, 0),
                        DocumentId = GetStringFromDbReader(reader, 1),
                        Identifier = GetStringFromDbReader(reader, 2),
                        FileName = Path.GetFileNameWithoutExtension(GetStringFromDbReader(reader, 3)),
                        Extention = Path.GetExtension(GetStringFromDbReader(reader, 0)).TrimStart('.'),
                        Version = reader.GetInt32(4),
                        ObtainStatus = (EchoingFileStateEntity)reader.GetInt32(5),
                        MovedToReadOnlyUtcTicks = reader.GetInt64(6),
                        BackupWriteTicks = reader.GetInt64(7),
                        UserId = GetStringFromDbReader(reader, 8),
                        ModifiedUtcTicks = reader.GetInt64(9),
                        BackupFileName = GetStringFromDbReader(reader, 10),
                        AccessedUtcTicks = reader.GetInt64(11)
                    }).ToList();

            //insert into document status info
            documentVersionInfoList.GroupBy(documentVersionInfo => documentVersionInfo.DocumentId)
                .Select(group => new {DocumentId = group.Key, FileName = group.First().FileName, AccessedUtcTicks = group.OrderByDescending(documentVersionInfo => documentVersionInfo.AccessedUtcTicks).First().AccessedUtcTicks, Identifier = group.First().Identifier}).ToList()
                .ForEach(documentInfo => InsertDocumentInformation(documentInfo.DocumentId, documentInfo.FileName, documentInfo.AccessedUtcTicks, documentInfo.Identifier,  migrationId));

            // One version row is written per joined row. updatedUtcTicks and ObtainStatusUtcTicks
            // both take AccessedUtcTicks, and obtainStatus is always Downloaded. backupStatus is 1
            // when a backup file name exists and 0 when it is empty or was NULL. The backup file
            // name is stored as backupStatusDescription.
            documentVersionInfoList.Select(info => new
            {
                DocumentId = info.DocumentId,
                Version = info.Version,
                UserId = info.UserId,
                Extention = info.Extention,
                AccessedUtcTicks = info.AccessedUtcTicks,
                ObtainStatus = ObtainStatusEntity.Downloaded,
                DateFetched = info.AccessedUtcTicks,
                BackupStatus = (BackupStatusEntity) (string.IsNullOrEmpty(info.BackupFileName) ? 0 : 1),
                BackupTicks = info.BackupWriteTicks,
                BackupFileName = info.BackupFileName
            }).ToList().ForEach(documentVersionInfo => InsertVersionInformation(documentVersionInfo.DocumentId, documentVersionInfo.Version, documentVersionInfo.UserId,
                documentVersionInfo.Extention,
                documentVersionInfo.AccessedUtcTicks, (int) documentVersionInfo.ObtainStatus,
                documentVersionInfo.AccessedUtcTicks, (int) documentVersionInfo.BackupStatus,
                documentVersionInfo.BackupTicks, documentVersionInfo.BackupFileName, migrationId));

        }

        /// <summary>
        /// NULL becomes an empty string, so no null reaches the escaping and formatting in the
        /// insert helpers.
        /// </summary>
        private string GetStringFromDbReader(DbDataReader reader, int ordinal)
        {
            return reader.IsDBNull(ordinal) ? string.Empty : reader.GetString(ordinal);
        }

        private void InsertDocumentInformation(string documentId, string documentName, long updatedUtcTicks, string identifier, Type mId)
        {
            // Text values pass through MigrationHelper.SqlEscape and sit inside single quotes; the
            // tick count is written as a bare number.
            var documentInfoStatusSql = string.Format("insert into documentStatusInfoes (Id, name, updatedUtcTicks, identifier) values ('{0}','{1}',{2},'{3}')", MigrationHelper.SqlEscape(documentId),
                MigrationHelper.SqlEscape(documentName), updatedUtcTicks, MigrationHelper.SqlEscape(identifier));
            // Each statement is traced before being queued, so the log shows exactly what will
            // run.
            MigrationHelper.TraceInformation(mId, "Executing Query: {0}", documentInfoStatusSql);
            Sql(documentInfoStatusSql);
        }

        private void InsertVersionInformation(string documentId, int version, string userId, string extension, long updatedUtcTicks, int obtainStatus, long obtainStatusUtcTicks, int backupStatus, long backupStatusUtcTicks, string backupStatusDescription, Type mId)
        {
            // Placeholders {0} to {9} must line up with the column list order; only the four text
            // values are quoted and escaped.
            var versionStatusInsertQuery = string.Format("insert into DocumentVersionStatuses (documentId, versionNumber, userId, extension, updatedUtcTicks, obtainStatus, ObtainStatusUtcTicks, backupStatus, backupStatusUtcTicks, backupStatusDescription) " +
                                                         "values ('{0}',{1},'{2}','{3}',{4},{5},{6},{7},{8},'{9}')", MigrationHelper.SqlEscape(documentId),
                version, MigrationHelper.SqlEscape(userId), MigrationHelper.SqlEscape(extension), updatedUtcTicks,
                obtainStatus, obtainStatusUtcTicks, backupStatus, backupStatusUtcTicks,
                MigrationHelper.SqlEscape(backupStatusDescription));
            MigrationHelper.TraceInformation(mId, "Executing Query: {0}", versionStatusInsertQuery);
            Sql(versionStatusInsertQuery);
        }

        /// <summary>
        /// Nothing is undone here.
        /// </summary>
        public override void Down()
        {
        }
    }
}
