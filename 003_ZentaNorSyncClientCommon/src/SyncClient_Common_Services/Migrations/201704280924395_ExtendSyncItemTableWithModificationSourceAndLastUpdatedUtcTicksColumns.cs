/*
 * Migration that adds non-nullable LastUpdatedUtcTicks and ModificationSource columns to
 * SyncItems. Down drops both.
 */
namespace ZentaNor.SyncClient.Common.Migrations
{
    using System.Data.Entity.Migrations;
    
    public partial class ExtendSyncItemTableWithModificationSourceAndLastUpdatedUtcTicksColumns : DbMigration
    {
        public override void Up()
        {
            AddColumn("dbo.SyncItems", "LastUpdatedUtcTicks", c => c.Long(nullable: false));
            AddColumn("dbo.SyncItems", "ModificationSource", c => c.Int(nullable: false));
            // Runs after the AddColumn calls so that existing rows start with LastUpdatedUtcTicks
            // equal to their LastModifiedUtcTicks.
            Sql("UPDATE [SyncItems] SET [LastUpdatedUtcTicks] = [LastModifiedUtcTicks]");
        }
        
        public override void Down()
        {
            DropColumn("dbo.SyncItems", "ModificationSource");
            DropColumn("dbo.SyncItems", "LastUpdatedUtcTicks");
        }
    }
}
