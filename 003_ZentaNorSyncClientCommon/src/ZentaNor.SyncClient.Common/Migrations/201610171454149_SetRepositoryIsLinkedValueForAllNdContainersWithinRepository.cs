namespace ZentaNor.SyncClient.Common.Migrations {

    using System;
    using System.CodeDom.Compiler;
    using System.Data.Entity.Migrations;
    using System.Data.Entity.Migrations.Infrastructure;
    using System.IO;
    using System.Linq;
    using System.Resources;

    using ZentaNor.SyncClient.Common.DAL;
    using ZentaNor.SyncClient.Common.Helpers;

    [GeneratedCode("EntityFramework.Migrations", "6.1.0-30225")]
    public sealed class SetRepositoryIsLinkedValueForAllNdContainersWithinRepository : DbMigration, IMigrationMetadata {

        private readonly ResourceManager Resources = new ResourceManager(typeof(SetRepositoryIsLinkedValueForAllNdContainersWithinRepository));

        private static readonly String repositoryItemTypeValueInDb = ((int)ZentaNor.Client.Common.Contracts.Models.StorageItemType.Repository).ToString().SqlEscape();
        private static readonly String selectRepositoriesQuery = $"SELECT * FROM [NdContainers] WHERE [ItemType] = '{repositoryItemTypeValueInDb}'";
        private static readonly String selectRepositoryNdContainers = "SELECT * FROM [NdContainers] WHERE [ContainerNdPath] LIKE '{0}%' AND [UserId] = '{1}'";
        private const String updateNdContainerIsLinkedValueQueryFormat = "UPDATE NdContainers SET [IsLinked] = '{0}' WHERE [UserId] = '{1}' AND [EnvelopeId] = '{2}'";

        public override void Up() {
            var ndContainerRepositoriesInfo = NdSyncStorage.ExecuteReader(selectRepositoriesQuery)
                .Select(reader => new {
                    UserId = reader.GetString(reader.GetOrdinal("UserId")),
                    EnvelopeId = reader.GetString(reader.GetOrdinal("EnvelopeId")),
                    ContainerNdPath = reader.GetString(reader.GetOrdinal("ContainerNdPath")) + Path.DirectorySeparatorChar,
                    IsLinked = reader.GetBoolean(reader.GetOrdinal("IsLinked"))
                })
                .SelectMany(repository => NdSyncStorage.ExecuteReader(String.Format(selectRepositoryNdContainers, repository.ContainerNdPath.SqlEscape(), repository.UserId.SqlEscape()))
                        .Select(reader => new {
                            UserId = reader.GetString(reader.GetOrdinal("UserId")),
                            EnvelopeId = reader.GetString(reader.GetOrdinal("EnvelopeId")),
                            IsLinked = repository.IsLinked
                        })
                );
            
            foreach(var info in ndContainerRepositoriesInfo) {
                Sql(String.Format(updateNdContainerIsLinkedValueQueryFormat, info.IsLinked, info.UserId.SqlEscape(), info.EnvelopeId.SqlEscape()));
            }
        }
        
        public override void Down() {
        }

        string IMigrationMetadata.Id { get { return "201610171454149_SetRepositoryIsLinkedValueForAllNdContainersWithinRepository"; } }
        string IMigrationMetadata.Source { get { return null; } }
        string IMigrationMetadata.Target { get { return Resources.GetString("Target"); } }
    }
}
