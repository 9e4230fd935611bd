using System.CodeDom.Compiler;
using System.Data.Entity;
using System.Data.Entity.Migrations;
using System.Data.Entity.Migrations.Infrastructure;
using System.Linq;
using System.Resources;
using ZentaNor.SyncClient.Common.DAL;
using ZentaNor.SyncClient.Common.DAL.Models;
using ZentaNor.SyncClient.Common.Helpers;
using ZentaNor.SyncClient.Common.Infrastructure.ConcreteEntity;

namespace ZentaNor.SyncClient.Common.Migrations
{
    [GeneratedCode("EntityFramework.Migrations", "6.1.0-30225")]
    public sealed class SetProperItemTypeForTopLevelFolders : DbMigration, IMigrationMetadata
    {
        private const int FOLDER_ITEM_TYPE_VALUE = 7;
        private const int CABINET_FOLDER_ITEM_TYPE_VALUE = 3;
        private const string UPDATE_ND_CONTAINERS_ITEM_TYPE_QUERY_FORMAT =
            "UPDATE [NdContainers] SET [ItemType] = {0} WHERE [UserId] = '{1}' AND [EnvelopeId] = '{2}'";

        private static readonly string
            selectNdContainersFoldersQuery = $"SELECT [UserId], [EnvelopeId], [ParentContainerEnvelopeId] FROM [NdContainers] WHERE [ItemType] = {FOLDER_ITEM_TYPE_VALUE}";

        private static readonly string
            setFolderItemTypeForAllCabinetFoldersNdContainersQuery = $"UPDATE [NdContainers] SET [ItemType] = {FOLDER_ITEM_TYPE_VALUE} WHERE [ItemType] = {CABINET_FOLDER_ITEM_TYPE_VALUE}";
        
        private readonly ResourceManager Resources = new ResourceManager(typeof(SetProperItemTypeForTopLevelFolders));
        
        string IMigrationMetadata.Id
        {
            get { return "201612071443064_SetProperItemTypeForTopLevelFolders"; }
        }
        
        string IMigrationMetadata.Source
        {
            get { return null; }
        }
        
        string IMigrationMetadata.Target
        {
            get { return Resources.GetString("Target"); }
        }
        
        public override void Up()
        {
            var folderNdContainers = NdSyncStorage.ExecuteReader(selectNdContainersFoldersQuery)
                                                      .Select(
                                                           reader =>
                                                           new
                                                           {
                                                               UserId = reader.GetString(reader.GetOrdinal(nameof(NdContainer.UserId))),
                                                               EnvelopeId = reader.GetString(reader.GetOrdinal(nameof(NdContainer.EnvelopeId))),
                                                               ParentContainerEnvelopeId = reader.GetString(reader.GetOrdinal(nameof(NdContainer.ParentContainerEnvelopeId))),
                                                           })
                                                      .Where(ndContainer => !string.IsNullOrWhiteSpace(ndContainer.ParentContainerEnvelopeId));

            var envelopeIdToNdSyncContainerTypeConverter = new EnvelopeIdToNdSyncContainerTypeConverter();
            foreach (var folderNdContainer in folderNdContainers.Where(folderNdContainer => envelopeIdToNdSyncContainerTypeConverter.GetNdSyncContainerType(folderNdContainer.ParentContainerEnvelopeId) == NdSyncContainerType.Cabinet))
            {
                Sql(string.Format(UPDATE_ND_CONTAINERS_ITEM_TYPE_QUERY_FORMAT, 
                    CABINET_FOLDER_ITEM_TYPE_VALUE, 
                    MigrationHelper.SqlEscape(folderNdContainer.UserId),
                    MigrationHelper.SqlEscape(folderNdContainer.EnvelopeId)));
            }
        }
        
        public override void Down()
        {
            Sql(setFolderItemTypeForAllCabinetFoldersNdContainersQuery);
        }
    }
}
