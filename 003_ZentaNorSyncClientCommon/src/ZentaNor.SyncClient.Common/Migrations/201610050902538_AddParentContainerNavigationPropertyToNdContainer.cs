namespace ZentaNor.SyncClient.Common.Migrations {
    using System;
    using System.CodeDom.Compiler;
    using System.Data.Common;
    using System.Data.Entity.Migrations;
    using System.Data.Entity.Migrations.Builders;
    using System.Data.Entity.Migrations.Infrastructure;
    using System.IO;
    using System.Linq;
    using System.Resources;

    using ZentaNor.SyncClient.Common.DAL;
    using ZentaNor.SyncClient.Common.Helpers;
    
    [GeneratedCode("EntityFramework.Migrations", "6.1.0-30225")]
    public sealed class AddParentContainerNavigationPropertyToNdContainer : DbMigration, IMigrationMetadata {
        
        private readonly ResourceManager Resources = new ResourceManager(typeof(AddParentContainerNavigationPropertyToNdContainer));

        private const string ND_CONTAINERS_SELECT_QUERY = "SELECT UserId, EnvelopeId, ContainerNdPath FROM NdContainers";
        private const string UPDATE_ND_CONTAINER_PARENT_CONTAINER_ID_QUERY_FORMAT = "UPDATE NdContainers SET [ParentContainerEnvelopeId] = '{0}' WHERE [UserId] = '{1}' AND [EnvelopeId] = '{2}'";
        
        public override void Up() {
            AddColumn("dbo.NdContainers", "ParentContainerEnvelopeId", c => c.String(maxLength: 4000));
            CreateIndex("dbo.NdContainers", new[] { "UserId", "ParentContainerEnvelopeId" });
            AddForeignKey("dbo.NdContainers", new[] { "UserId", "ParentContainerEnvelopeId" }, "dbo.NdContainers", new[] { "UserId", "EnvelopeId" });
            DropColumn("dbo.NdContainers", "Extension");
            DropColumn("dbo.NdContainers", "LastModified");
            DropColumn("dbo.NdContainers", "Url");
            DropColumn("dbo.NdContainers", "Version");
            
            var allNdContainers = NdSyncStorage.ExecuteReader(ND_CONTAINERS_SELECT_QUERY)
                .Select(reader => {
                    var ndContainerNdPath = reader.GetString(reader.GetOrdinal("ContainerNdPath"));
                    var parentContainerNdPath = GetNdContainerParentContainerNdPath(ndContainerNdPath);
                    return new {
                        UserId = reader.GetString(reader.GetOrdinal("UserId")),
                        EnvelopeId = reader.GetString(reader.GetOrdinal("EnvelopeId")),
                        NdPath = ndContainerNdPath,
                        ParentContainerNdPath = parentContainerNdPath
                    };
                })
                .ToList();

            var ndContainersInfo = allNdContainers
                .Select(ndContainer => new {
                    ndContainer.UserId,
                    ndContainer.EnvelopeId,
                    ParentContainerEnvelopeId = allNdContainers.FirstOrDefault(c => c.UserId == ndContainer.UserId && c.NdPath == ndContainer.ParentContainerNdPath)?.EnvelopeId
                });
            
            foreach(var ndContainerInfo in ndContainersInfo.Where(ndContainerInfo => !String.IsNullOrWhiteSpace(ndContainerInfo.ParentContainerEnvelopeId))) {
                Sql(String.Format(UPDATE_ND_CONTAINER_PARENT_CONTAINER_ID_QUERY_FORMAT, ndContainerInfo.ParentContainerEnvelopeId.SqlEscape(),
                    ndContainerInfo.UserId.SqlEscape(), ndContainerInfo.EnvelopeId.SqlEscape()));
            }
        }
        
        public override void Down() {
            AddColumn("dbo.NdContainers", "Version", c => c.Int(nullable: false));
            AddColumn("dbo.NdContainers", "Url", c => c.String(maxLength: 4000));
            AddColumn("dbo.NdContainers", "LastModified", c => c.DateTime());
            AddColumn("dbo.NdContainers", "Extension", c => c.String(maxLength: 4000));
            DropForeignKey("dbo.NdContainers", new[] { "UserId", "ParentContainerEnvelopeId" }, "dbo.NdContainers");
            DropIndex("dbo.NdContainers", new[] { "UserId", "ParentContainerEnvelopeId" });
            DropColumn("dbo.NdContainers", "ParentContainerEnvelopeId");
        }

        private static string GetNdContainerParentContainerNdPath(string containerNdPath) {
            var parentContainerLastSeparatorIndex = containerNdPath.LastIndexOf(Path.DirectorySeparatorChar);

            if (parentContainerLastSeparatorIndex == -1) {
                return null;
            }

            return containerNdPath.Substring(0, parentContainerLastSeparatorIndex);
        }

        string IMigrationMetadata.Id { get { return "201610050902538_AddParentContainerNavigationPropertyToNdContainer"; } }
        string IMigrationMetadata.Source { get { return null; } }
        string IMigrationMetadata.Target { get { return Resources.GetString("Target"); } }
    }
}
