namespace ZentaNor.SyncClient.Common.Migrations
{
    using System.CodeDom.Compiler;
    using System.Data.Entity.Migrations;
    using System.Data.Entity.Migrations.Infrastructure;
    using System.Resources;
    
    [GeneratedCode("EntityFramework.Migrations", "6.1.0-30225")]
    public sealed class DropUserIdFromSyncItemPrimaryKey : DbMigration, IMigrationMetadata
    {
        public override void Up()
        {
            DropForeignKey("dbo.CircuitBreakerActivities", new[] { "UserId", "SyncItemKey" }, "dbo.SyncItems");
            DropIndex("dbo.CircuitBreakerActivities", new[] { "UserId", "SyncItemKey" });
            DropPrimaryKey("dbo.SyncItems");
            AddPrimaryKey("dbo.SyncItems", "Key");
            CreateIndex("dbo.CircuitBreakerActivities", "SyncItemKey");
            AddForeignKey("dbo.CircuitBreakerActivities", "SyncItemKey", "dbo.SyncItems", "Key");
        }
        
        public override void Down()
        {
            DropForeignKey("dbo.CircuitBreakerActivities", "SyncItemKey", "dbo.SyncItems");
            DropIndex("dbo.CircuitBreakerActivities", new[] { "SyncItemKey" });
            DropPrimaryKey("dbo.SyncItems");
            AddPrimaryKey("dbo.SyncItems", new[] { "UserId", "Key" });
            CreateIndex("dbo.CircuitBreakerActivities", new[] { "UserId", "SyncItemKey" });
            AddForeignKey("dbo.CircuitBreakerActivities", new[] { "UserId", "SyncItemKey" }, "dbo.SyncItems", new[] { "UserId", "Key" });
        }
        
        string IMigrationMetadata.Id
        {
            get { return "201708230944097_DropUserIdFromSyncItemPrimaryKey"; }
        }
        
        string IMigrationMetadata.Source
        {
            get { return null; }
        }
        
        string IMigrationMetadata.Target
        {
            get { return Resources.GetString("Target"); }
        }
        
        private readonly ResourceManager Resources = new ResourceManager(typeof(DropUserIdFromSyncItemPrimaryKey));
    }
}
