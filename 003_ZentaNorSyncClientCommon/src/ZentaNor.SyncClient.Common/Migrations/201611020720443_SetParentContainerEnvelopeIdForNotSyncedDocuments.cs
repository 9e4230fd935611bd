namespace ZentaNor.SyncClient.Common.Migrations {
    using System;
    using System.CodeDom.Compiler;
    using System.Data.Entity.Migrations;
    using System.Data.Entity.Migrations.Infrastructure;
    using System.Linq;
    using System.Resources;

    using ZentaNor.SyncClient.Common.DAL;
    using ZentaNor.SyncClient.Common.Helpers;

    [GeneratedCode("EntityFramework.Migrations", "6.1.0-30225")]
    public sealed class SetParentContainerEnvelopeIdForNotSyncedDocuments : DbMigration, IMigrationMetadata {
        
        private readonly ResourceManager Resources = new ResourceManager(typeof(SetParentContainerEnvelopeIdForNotSyncedDocuments));

        private const string SELECT_NOT_SYNCED_ITEMS_QUERY = "SELECT [UserId], [Key], [LocalPath] FROM [SyncItems] WHERE [IsSynchronized] = 'false' AND [ParentContainerEnvelopeId] IS NULL";
        private const string SELECT_ND_CONTAINERS_QUERY = "SELECT [UserId], [EnvelopeId], [ContainerLocalPath] FROM [NdContainers]";
        private const string SET_PARENT_CONTAINER_ENVELOPE_ID_QUERY_FORMAT = "UPDATE [SyncItems] SET [ParentContainerEnvelopeId] = '{2}' WHERE [UserId] = '{0}' AND [Key] = '{1}'";
        
        public override void Up() {
            var notSyncedItemGroups = NdSyncStorage.ExecuteReader(SELECT_NOT_SYNCED_ITEMS_QUERY)
                .Select(reader => new { 
                    UserId = reader.GetString(reader.GetOrdinal("UserId")), 
                    Key = reader.GetGuid(reader.GetOrdinal("Key")),
                    LocalPath = reader.GetString(reader.GetOrdinal("LocalPath"))
                })
                .GroupBy(notSyncedItem => new {
                    notSyncedItem.UserId,
                    notSyncedItem.LocalPath
                });
            
            var ndContainers = NdSyncStorage.ExecuteReader(SELECT_ND_CONTAINERS_QUERY)
                .Select(reader => new {
                    UserId = reader.GetString(reader.GetOrdinal("UserId")), 
                    EnvelopeId = reader.GetString(reader.GetOrdinal("EnvelopeId")),
                    ContainerLocalPath = reader.GetString(reader.GetOrdinal("ContainerLocalPath"))
                })
                .ToList();
            
            foreach(var notSyncedItemsGroup in notSyncedItemGroups) { 
                var parentNdContainer = ndContainers.FirstOrDefault(ndContainer =>
                    ndContainer.UserId == notSyncedItemsGroup.Key.UserId 
                    && ndContainer.ContainerLocalPath.Equals(notSyncedItemsGroup.Key.LocalPath, StringComparison.OrdinalIgnoreCase)
                );
           
                if(parentNdContainer == null)  {
                    continue;
                }

                foreach(var notSyncedItem in notSyncedItemsGroup) {
                     Sql(String.Format(SET_PARENT_CONTAINER_ENVELOPE_ID_QUERY_FORMAT, notSyncedItem.UserId.SqlEscape(), notSyncedItem.Key, parentNdContainer.EnvelopeId.SqlEscape()));
                }
            }
        }
        
        public override void Down() {
            Sql("UPDATE [SyncItems] SET [ParentContainerEnvelopeId] = NULL WHERE [IsSynchronized] = 'false'");
        }

        string IMigrationMetadata.Id { get { return "201611020720443_SetParentContainerEnvelopeIdForNotSyncedDocuments"; } }
        string IMigrationMetadata.Source { get { return null; } }
        string IMigrationMetadata.Target { get { return Resources.GetString("Target"); } }
    }
}
