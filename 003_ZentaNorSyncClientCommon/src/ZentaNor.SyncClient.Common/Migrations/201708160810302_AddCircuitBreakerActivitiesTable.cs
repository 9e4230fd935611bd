namespace ZentaNor.SyncClient.Common.Migrations
{
    using System;
    using System.Data.Entity.Migrations;
    using System.Data.Entity.Migrations.Infrastructure;
    using System.Resources;
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("EntityFramework.Migrations", "6.1.0-30225")]
    public sealed class AddCircuitBreakerActivitiesTable : DbMigration, IMigrationMetadata
    {
        private readonly ResourceManager Resources = new ResourceManager(typeof(AddCircuitBreakerActivitiesTable));
        
        string IMigrationMetadata.Id
        {
            get { return "201708160810302_AddCircuitBreakerActivitiesTable"; }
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
                "dbo.CircuitBreakerActivities",
                c => new
                    {
                        UserId = c.String(nullable: false, maxLength: 4000),
                        SyncItemKey = c.Guid(nullable: false),
                        UniqueIdentifier = c.Int(nullable: false),
                        ClientName = c.String(maxLength: 4000),
                        Activity = c.String(maxLength: 4000),
                        Exception = c.String(maxLength: 4000),
                        StackTrace = c.String(maxLength: 4000),
                        InnerException = c.String(maxLength: 4000),
                        Date = c.DateTime(nullable: false),
                        CorrelationId = c.Guid(),
                        TimestampTicks = c.Int(),
                        AdditionalInformation = c.String(nullable: false, maxLength: 128),
                    })
                .PrimaryKey(t => new { t.UserId, t.UniqueIdentifier })
                .ForeignKey("dbo.SyncItems", t => new { t.UserId, t.SyncItemKey })
                .Index(t => new { t.UserId, t.SyncItemKey });
            
        }
        
        public override void Down()
        {
            DropForeignKey("dbo.CircuitBreakerActivities", new[] { "UserId", "SyncItemKey" }, "dbo.SyncItems");
            DropIndex("dbo.CircuitBreakerActivities", new[] { "UserId", "SyncItemKey" });
            DropTable("dbo.CircuitBreakerActivities");
        }
    }
}
