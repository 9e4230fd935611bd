using System;
using System.CodeDom.Compiler;
using System.Data.Entity;
using System.Data.Entity.Migrations;
using System.Data.Entity.Migrations.Infrastructure;
using System.Resources;

namespace ZentaNor.SyncClient.Common.Migrations
{
    [GeneratedCode("EntityFramework.Migrations", "6.1.0-30225")]
    public sealed class CreateRecentlySyncedDocumentsTable : DbMigration, IMigrationMetadata
    {
        private readonly ResourceManager Resources = new ResourceManager(typeof(CreateRecentlySyncedDocumentsTable));
        
        string IMigrationMetadata.Id
        {
            get { return "201702151256272_CreateRecentlySyncedDocumentsTable"; }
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
            CreateTable(
                "dbo.RecentlySyncedDocuments",
                c => new
                    {
                        EnvelopeId = c.String(nullable: false, maxLength: 4000),
                        UserId = c.String(nullable: false, maxLength: 4000),
                        NdContainerType = c.String(maxLength: 14),
                        NdContainerId = c.String(maxLength: 4000),
                        ExcludedContainerIds = c.String(maxLength: 4000),
                        ExcludedDocTypeIds = c.String(maxLength: 4000),
                        ExcludedFileExtensions = c.String(maxLength: 4000),
                        IgnoreEmailRelatedAttachments = c.Boolean(nullable: false),
                        LocalVersion = c.Long(nullable: false),
                        RemoteVersion = c.Long(nullable: false),
                        ItemType = c.Int(nullable: false),
                        IsInformationStatusExpired = c.Boolean(nullable: false),
                    })
                .PrimaryKey(t => new { t.EnvelopeId, t.UserId });
            
        }
        
        public override void Down()
        {
            DropTable("dbo.RecentlySyncedDocuments");
        }
    }
}
