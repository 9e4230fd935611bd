using System.CodeDom.Compiler;
using System.Data.Entity;
using System.Data.Entity.Migrations;
using System.Data.Entity.Migrations.Infrastructure;
using System.Resources;

namespace ZentaNor.SyncClient.Common.Migrations
{
    [GeneratedCode("EntityFramework.Migrations", "6.1.0-30225")]
    public sealed class AddUnsyncReasonToSyncItem : DbMigration, IMigrationMetadata
    {
        private readonly ResourceManager Resources = new ResourceManager(typeof(AddUnsyncReasonToSyncItem));
        
        string IMigrationMetadata.Id
        {
            get { return "201612011111152_AddUnsyncReasonToSyncItem"; }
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
            AddColumn("dbo.SyncItems", "UnsyncReason", c => c.Int(nullable: false, defaultValue: 0));
        }
        
        public override void Down()
        {
            DropColumn("dbo.SyncItems", "UnsyncReason");
        }
    }
}
