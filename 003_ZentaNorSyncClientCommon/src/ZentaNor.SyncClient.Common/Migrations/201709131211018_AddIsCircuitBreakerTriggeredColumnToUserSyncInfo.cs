namespace ZentaNor.SyncClient.Common.Migrations
{
    using System;
    using System.CodeDom.Compiler;
    using System.Data.Entity.Migrations;
    using System.Data.Entity.Migrations.Infrastructure;
    using System.Resources;
    
    [GeneratedCode("EntityFramework.Migrations", "6.1.0-30225")]
    public sealed class AddIsCircuitBreakerTriggeredColumnToUserSyncInfo : DbMigration, IMigrationMetadata
    {
        public override void Up()
        {
            AddColumn("dbo.SyncInfoes", "IsCircuitBreakerTriggered", c => c.Boolean(nullable: false));
        }
        
        public override void Down()
        {
            DropColumn("dbo.SyncInfoes", "IsCircuitBreakerTriggered");
        }
        
        string IMigrationMetadata.Id
        {
            get { return "201709131211018_AddIsCircuitBreakerTriggeredColumnToUserSyncInfo"; }
        }
        
        string IMigrationMetadata.Source
        {
            get { return null; }
        }
        
        string IMigrationMetadata.Target
        {
            get { return Resources.GetString("Target"); }
        }
        
        private readonly ResourceManager Resources = new ResourceManager(typeof(AddIsCircuitBreakerTriggeredColumnToUserSyncInfo));
    }
}
