/*
 * Data migration that fills an empty RecentlySyncedDocuments table from SyncItems. Up first reads
 * the row count and the distinct user IDs through NdSyncStorage, then queues one INSERT…SELECT per
 * user with Sql. If the table already holds rows, Up queues nothing. Down is empty.
 */
namespace ZentaNor.SyncClient.Common.Migrations
{
    using System;
    using System.Data.Entity.Migrations;
    using System.Linq;
    using DAL;
    
    public partial class PopulateRecentlySyncedDocumentsTable : DbMigration
    {
        private const string SELECT_COUNT_OF_RECENTLY_SYNCED_DOCUMENTS_ROWS_QUERY =
                    "SELECT COUNT(*) FROM [RecentlySyncedDocuments]";

        private const string SELECT_USER_IDS_QUERY =
            "SELECT DISTINCT [UserId] FROM [SyncItems]";

        /// <summary>
        /// Placeholders: {0} is the user ID, {1} the status number and {2} the per-category TOP
        /// limit. Rows are limited to synchronized, non-container items whose LocalName doesn't end
        /// in .lnk. Each inner branch groups by EnvelopeId, keeps the largest Key and the latest
        /// LastModifiedUtcTicks per envelope, and takes the newest {2} envelopes. Envelopes whose
        /// NdName ends in .eml or .msg are counted as email, the rest as non-email. The keys are
        /// then joined back to SyncItems to copy the row, with LastUpdatedUtcTicks taken from
        /// LastModifiedUtcTicks. Example: with {2} = 50, a user with 70 document envelopes and 10
        /// email envelopes yields 50 + 10 keys.
        /// </summary>
        private const string INSERT_USER_RECENTLY_SYNCED_DOCUMENTS_QUERY_FORMAT =
            @"INSERT INTO RecentlySyncedDocuments(EnvelopeId, UserId, Identifier, LocalName, NdName, ParentContainerEnvelopeId, IsLinked, LastModifiedUtcTicks, LastUpdatedUtcTicks, Status, IsEmail)
              SELECT [EnvelopeId], '{0}' AS [UserId], [Identifier], [LocalName], [NdName], [ParentContainerEnvelopeId], [IsLinked], [LastModifiedUtcTicks], [LastModifiedUtcTicks] AS LastUpdatedUtcTicks, {1} AS Status, IsEmail
              FROM [SyncItems] T1
              JOIN (SELECT RecentlySyncedItems.[Key], IsEmail
                    FROM (SELECT TOP {2} MAX(REPLICATE([Key], 1)) AS [Key],
                                         MAX([LastModifiedUtcTicks]) AS ModifiedDate,
                                        'False' as IsEmail
                          FROM [SyncItems]
                          WHERE [UserId] = '{0}'
                                AND [IsSynchronized] = 'True'
                                AND [IsContainer] = 'False'
                                AND [LocalName] NOT LIKE '%.lnk'
                                AND [NdName] NOT LIKE '%.eml'
                                AND [NdName] NOT LIKE '%.msg'
                          GROUP BY [EnvelopeId]
                          ORDER BY ModifiedDate DESC
                          UNION
                          SELECT TOP {2} MAX(REPLICATE([Key], 1)) AS [Key],
                                         MAX([LastModifiedUtcTicks]) AS ModifiedDate,
                                         'True' as IsEmail
                          FROM [SyncItems]
                          WHERE [UserId] = '{0}'
                                AND [IsSynchronized] = 'True'
                                AND [IsContainer] = 'False'
                                AND [LocalName] NOT LIKE '%.lnk'
                                AND ([NdName] LIKE '%.eml' OR [NdName] LIKE '%.msg')
                          GROUP BY [EnvelopeId]
                          ORDER BY ModifiedDate DESC) RecentlySyncedItems) T2
              ON T1.[Key] = T2.[Key]";
            
        public override void Up()
        {
            // Runs when Up builds its operations, so the count reflects the table before any
            // queued INSERT runs.
            var recentlySyncedDocumentsRowsCount = NdSyncStorage.ExecuteScalar(SELECT_COUNT_OF_RECENTLY_SYNCED_DOCUMENTS_ROWS_QUERY);
            // Any existing rows mean the table is already populated, so nothing is inserted and no
            // duplicates are added.
            if ((int)recentlySyncedDocumentsRowsCount > 0)
            {
                return;
            }

            var userIds = NdSyncStorage.ExecuteReader(SELECT_USER_IDS_QUERY).Select(reader =>
                reader.GetString(reader.GetOrdinal("UserId")));

            foreach (var userId in userIds)
            {
                // Quotes in the ID are doubled so it stays inside its string literal. The enum is
                // passed as its int value, and 50 is the TOP limit for each category.
                Sql(string.Format(INSERT_USER_RECENTLY_SYNCED_DOCUMENTS_QUERY_FORMAT, userId.Replace("'", "''"), (int)DAL.Models.RecentlySyncedDocumentStatus.Synced, 50));
            }
        }
        
        /// <summary>
        /// Rolling back leaves the inserted rows in place.
        /// </summary>
        public override void Down()
        {
        }
    }
}
