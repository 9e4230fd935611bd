/*
 * Creates the CheckedOutDocInfoes table and seeds it from echo records in viewing or editing
 * states: depending on whether each local file is open, a row is either reset to Dirty or recorded
 * as a checked-out entry. Down only drops the table and leaves changed states as they are.
 */
namespace ZentaNor.Client.Dal.Migrations
{
    using System;
    using System.Data.Entity.Migrations;
    using System.Linq;
    using ZentaNor.Client.Common.Infrastructure;
    using ZentaNor.Client.Dal.Models;

    public partial class AddCheckedOutDocInfoEntity : DbMigration
    {
        /// <summary>
        /// Placeholders are filled by string.Format; text values pass through SqlEscape first,
        /// while Version goes in as a plain number.
        /// </summary>
        private const string INSERT_CHECKEDOUTDOCINFOES_SQL = "INSERT INTO [CheckedOutDocInfoes] ([Id], [Version], [UserId], [IsClosed], [IsReadOnly]) VALUES ('{0}', {1}, '{2}', '{3}', '{4}')";
        private const string UPDATE_DOCUMENTECHOINFOES_SQL = "UPDATE [DocumentEchoInfoes] SET [StateValue]={0} WHERE [LocalFileName]='{1}'";

        public override void Up()
        {
            var type = GetType();
            // The key is Id, Version and UserId, so a user holds one entry per document version;
            // the extra index on Id and UserId is non-unique.
            CreateTable(
                "dbo.CheckedOutDocInfoes",
                c => new
                {
                    Id = c.String(nullable: false, maxLength: 4000),
                    Version = c.Int(nullable: false),
                    UserId = c.String(nullable: false, maxLength: 4000),
                    IsClosed = c.Boolean(nullable: false),
                    IsReadOnly = c.Boolean(nullable: false),
                })
                .PrimaryKey(t => new {t.Id, t.Version, t.UserId})
                .Index(t => new {t.Id, t.UserId}, unique: false);

            // Only View, EditLock, SaveOnClose and SaveOnCloseView rows are read, and rows without
            // a matching NdDocumentEchoInfoes Id are dropped by the inner join.
            foreach (var pair in EchoingStorage.ExecuteReader("SELECT T1.[LocalFileName], T1.[UserId], T1.[Id], T1.[Version], T1.[StateValue], T2.[IsCheckedOutLocally] FROM [DocumentEchoInfoes] T1 JOIN [NdDocumentEchoInfoes] T2 ON T1.[Id]=T2.[Id] WHERE T1.[StateValue] IN ({0}, {1}, {2}, {3})",
                    (int)EchoingFileStateEntity.View, (int)EchoingFileStateEntity.EditLock, (int)EchoingFileStateEntity.SaveOnClose, (int)EchoingFileStateEntity.SaveOnCloseView)
                .Select(reader => new {
                        LocalFileName = reader.GetString(0),
                        UserId = reader.GetString(1),
                        Id = reader.GetString(2),
                        Version = reader.GetInt32(3),
                        State = (EchoingFileStateEntity)reader.GetInt32(4),
                        IsCheckedOutLocally = reader.GetBoolean(5),
                    }))
            {
                var isViewAndNotOpened = pair.State == EchoingFileStateEntity.View;
                if (isViewAndNotOpened || pair.IsCheckedOutLocally)
                {
                    // For example, a closed View file is reset to Dirty, an open View file gets an
                    // entry with IsClosed false and IsReadOnly true, and a closed EditLock file
                    // checked out locally gets IsClosed true and IsReadOnly false; non-View rows
                    // not checked out locally are skipped.
                    var isClosed = !ExceptionHelper.IsFileOpened(pair.LocalFileName);
                    var sql = isViewAndNotOpened && isClosed
                        ? string.Format(UPDATE_DOCUMENTECHOINFOES_SQL, (int)EchoingFileStateEntity.Dirty, MigrationHelper.SqlEscape(pair.LocalFileName))
                        : string.Format(INSERT_CHECKEDOUTDOCINFOES_SQL, MigrationHelper.SqlEscape(pair.Id), pair.Version, MigrationHelper.SqlEscape(pair.UserId), isClosed, isViewAndNotOpened);
                    MigrationHelper.TraceInformation(type, "Executing Query: {0}", sql);
                    Sql(sql);
                }
            }
        }
        
        public override void Down()
        {
            DropTable("dbo.CheckedOutDocInfoes");
        }
    }
}
