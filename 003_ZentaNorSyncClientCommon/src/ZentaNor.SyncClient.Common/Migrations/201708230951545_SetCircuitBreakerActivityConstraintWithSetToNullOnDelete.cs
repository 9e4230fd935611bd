namespace ZentaNor.SyncClient.Common.Migrations
{
    using System.CodeDom.Compiler;
    using System.Data.Entity.Migrations;
    using System.Data.Entity.Migrations.Infrastructure;
    using System.Resources;
    
    [GeneratedCode("EntityFramework.Migrations", "6.1.0-30225")]
    public sealed class SetCircuitBreakerActivityConstraintWithSetToNullOnDelete : DbMigration, IMigrationMetadata
    {
        public override void Up()
        {
            Sql("ALTER TABLE [CircuitBreakerActivities] DROP CONSTRAINT [FK_dbo.CircuitBreakerActivities_dbo.SyncItems_SyncItemKey]");
            Sql("ALTER TABLE [CircuitBreakerActivities] ADD CONSTRAINT [FK_dbo.CircuitBreakerActivities_dbo.SyncItems_SyncItemKey] FOREIGN KEY ([SyncItemKey]) REFERENCES [SyncItems]([Key]) ON DELETE SET NULL");
        }
        
        public override void Down()
        {
            Sql("ALTER TABLE [CircuitBreakerActivities] DROP CONSTRAINT [FK_dbo.CircuitBreakerActivities_dbo.SyncItems_SyncItemKey]");
            Sql("ALTER TABLE [CircuitBreakerActivities] ADD CONSTRAINT [FK_dbo.CircuitBreakerActivities_dbo.SyncItems_SyncItemKey] FOREIGN KEY ([SyncItemKey]) REFERENCES [SyncItems]([Key]) ON DELETE NO ACTION ON UPDATE NO ACTION");
        }

        string IMigrationMetadata.Id
        {
            get { return "201708230951545_SetCircuitBreakerActivityConstraintWithSetToNullOnDelete"; }
        }

        string IMigrationMetadata.Source
        {
            get { return null; }
        }

        string IMigrationMetadata.Target
        {
            get { return Resources.GetString("Target"); }
        }

        private readonly ResourceManager Resources = new ResourceManager(typeof(SetCircuitBreakerActivityConstraintWithSetToNullOnDelete));
    }
}
