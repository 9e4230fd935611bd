namespace ZentaNor.SyncClient.Common.Migrations
{
    using System.CodeDom.Compiler;
    using System.Data.Entity.Migrations;
    using System.Data.Entity.Migrations.Infrastructure;
    using System.Resources;
    
    [GeneratedCode("EntityFramework.Migrations", "6.1.0-30225")]
    public sealed class DropUserIdFromCircuitBreakerActivityPrimaryKey : DbMigration, IMigrationMetadata
    {
        public override void Up()
        {
            DropPrimaryKey("dbo.CircuitBreakerActivities");
            AddPrimaryKey("dbo.CircuitBreakerActivities", "UniqueIdentifier");
        }
        
        public override void Down()
        {
            DropPrimaryKey("dbo.CircuitBreakerActivities");
            AddPrimaryKey("dbo.CircuitBreakerActivities", new[] { "UserId", "UniqueIdentifier" });
        }
        
        string IMigrationMetadata.Id
        {
            get { return "201708230948207_DropUserIdFromCircuitBreakerActivityPrimaryKey"; }
        }
        
        string IMigrationMetadata.Source
        {
            get { return null; }
        }
        
        string IMigrationMetadata.Target
        {
            get { return Resources.GetString("Target"); }
        }
        
        private readonly ResourceManager Resources = new ResourceManager(typeof(DropUserIdFromCircuitBreakerActivityPrimaryKey));
    }
}
