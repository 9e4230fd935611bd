/*
 * Adds a nullable UserId column to DocumentEchoInfoes and fills it by matching each row's
 * LocalFileName against per-user cache folders. User ids come from the CurrentUser setting and
 * from id columns of four other tables. Echo folders are derived from the file paths already
 * stored in DocumentEchoInfoes. For every folder and distinct user pair, Up builds that user's
 * cache folder path and queues an UPDATE that stamps the user on rows whose path starts with it.
 * Rows whose path matches no such folder keep a NULL UserId.
 */
using System.Collections.Generic;
using System.Data.Common;
using System.Linq;
using ZentaNor.Client.Common.Infrastructure;

namespace ZentaNor.Client.Dal.Migrations
{
    using System;
    using System.Data.Entity.Migrations;
    
    public sealed partial class AddUserIdToDocumentEchoInfoEntity : DbMigration
    {
        /// <summary>
        /// Template whose {0} is a table and {1} a column: ("RecentLocations", "UserId") gives
        /// SELECT DISTINCT [UserId] FROM [RecentLocations] WHERE [UserId] IS NOT NULL.
        /// </summary>
        private const string GET_USERID_SQL = "SELECT DISTINCT [{1}] FROM [{0}] WHERE [{1}] IS NOT NULL";

        public override void Up()
        {
            Type type = GetType(); // static method GetType() will refer to migrations Assembly but we need the one that invokes the migration (executing assembly)

            // AddColumn and Sql only queue operations, which EF runs in call order after Up
            // returns, so the queued UPDATEs below run after this column exists.
            AddColumn("dbo.DocumentEchoInfoes", "UserId", c => c.String(nullable: true, maxLength: 4000));

            // The same id can come from several of the five sources; duplicates are dropped only
            // when the list is iterated with Distinct() below.
            var uniqueUserIds = new List<string>();
            uniqueUserIds.AddRange(EchoingStorage
                .ExecuteReader("SELECT [Value] FROM [SettingInfoes] WHERE [Id]='{0}' AND [Value] IS NOT NULL", MigrationHelper.SqlEscape("CurrentUser"))
                .Select(reader => reader.GetString(0)));
            uniqueUserIds.AddRange(EchoingStorage
                .ExecuteReader(GET_USERID_SQL, "EchoingUserInfoes", "Id")
                .Select(reader => reader.GetString(0)));
            uniqueUserIds.AddRange(EchoingStorage
                .ExecuteReader(GET_USERID_SQL, "RecentLocations", "UserId")
                .Select(reader => reader.GetString(0)));
            uniqueUserIds.AddRange(EchoingStorage
                .ExecuteReader(GET_USERID_SQL, "RecentProfileTemplates", "User")
                .Select(reader => reader.GetString(0)));
            uniqueUserIds.AddRange(EchoingStorage
                .ExecuteReader(GET_USERID_SQL, "NdDocumentEchoInfoes", "CheckedOutUserId")
                .Select(reader => reader.GetString(0)));

            // Grouping on the folder path itself leaves one entry per distinct echo folder,
            // however many stored files live in it.
            var echoFolders = EchoingStorage
                .ExecuteReader("SELECT [LocalFileName] FROM [DocumentEchoInfoes]")
                .Select(reader => reader.GetString(0))
                .Select(MigrationHelper.GetEchoFolderPath)
                .GroupBy(group => group)
                .Select(group => group.Key)
                .ToList();

            foreach (string echoFolder in echoFolders)
            {
                MigrationHelper.TraceInformation(type, "Processing EchoFolder: {0}", echoFolder);

                foreach (string userId in uniqueUserIds.Distinct())
                {
                    MigrationHelper.TraceInformation(type, "Processing UserId: {0}", userId);

                    string pathToUserCacheFolder = FileSystemPathsProvider.GetUserCacheFolder(echoFolder, userId);
                    // CHARINDEX(...)=1 holds only when LocalFileName begins with the cache folder
                    // path. A row that matches the folders of several users keeps whichever UPDATE
                    // is queued last.
                    string updateSql = string.Format(
                        "UPDATE [DocumentEchoInfoes] SET [UserId]='{0}' WHERE CHARINDEX('{1}', [LocalFileName])=1",
                        MigrationHelper.SqlEscape(userId),
                        MigrationHelper.SqlEscape(pathToUserCacheFolder));
                    MigrationHelper.TraceInformation(type, "Executing Query: {0}", updateSql);
                    Sql(updateSql);
                }
            }
        }
        
        public override void Down()
        {
            DropColumn("dbo.DocumentEchoInfoes", "UserId");
        }
    }
}
