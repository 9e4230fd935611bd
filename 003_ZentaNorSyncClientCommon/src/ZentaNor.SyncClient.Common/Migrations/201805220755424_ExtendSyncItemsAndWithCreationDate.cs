/*
 * Adds a nullable CreationDateUtcTicks column to SyncItems, removing it again on rollback.
 */
namespace ZentaNor.SyncClient.Common.Migrations
{
    using System.Data.Entity.Migrations;
    
    public partial class ExtendSyncItemsAndWithCreationDate : DbMigration
    {
        public override void Up()
        {
            // Nullable, so existing rows get null.
            AddColumn("dbo.SyncItems", "CreationDateUtcTicks", c => c.Long());
        }
        
        public override void Down()
        {
            DropColumn("dbo.SyncItems", "CreationDateUtcTicks");
        }
    }
}
