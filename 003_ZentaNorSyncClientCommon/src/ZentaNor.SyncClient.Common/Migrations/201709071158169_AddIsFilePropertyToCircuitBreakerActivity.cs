namespace ZentaNor.SyncClient.Common.Migrations
{
    using System;
    using System.CodeDom.Compiler;
    using System.Data.Entity.Migrations;
    using System.Data.Entity.Migrations.Infrastructure;
    using System.Resources;
    
    [GeneratedCode("EntityFramework.Migrations", "6.1.0-30225")]
    public sealed class AddIsFilePropertyToCircuitBreakerActivity : DbMigration, IMigrationMetadata
    {
        public override void Up()
        {
            AddColumn("dbo.CircuitBreakerActivities", "IsFile", c => c.Boolean(nullable: false));
        }
        
        public override void Down()
        {
            DropColumn("dbo.CircuitBreakerActivities", "IsFile");
        }
        
        string IMigrationMetadata.Id
        {
            get { return "201709071158169_AddIsFilePropertyToCircuitBreakerActivity"; }
        }
        
        string IMigrationMetadata.Source
        {
            get { return null; }
        }
        
        string IMigrationMetadata.Target
        {
            get { return Resources.GetString("Target"); }
        }
        
        private readonly ResourceManager Resources = new ResourceManager(typeof(AddIsFilePropertyToCircuitBreakerActivity));
    }
}
