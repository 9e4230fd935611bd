/*
 * Adds an integer ItemsTooLongNameIterator column to SyncItems, ChangeCommands and NdContainers.
 * Down drops the three columns in reverse order.
 */
namespace ZentaNor.SyncClient.Common.Migrations
{
    using System.Data.Entity.Migrations;
    
    public sealed partial class AddItemsTooLongNameIterator : DbMigration
    {
        public override void Up()
        {
            // Int() without a nullable argument gives a nullable column, so existing rows hold
            // NULL here. The same applies to the two columns below.
            AddColumn("dbo.SyncItems", "ItemsTooLongNameIterator", c => c.Int());
            AddColumn("dbo.ChangeCommands", "ItemsTooLongNameIterator", c => c.Int());
            AddColumn("dbo.NdContainers", "ItemsTooLongNameIterator", c => c.Int());
        }
        
        public override void Down()
        {
            DropColumn("dbo.NdContainers", "ItemsTooLongNameIterator");
            DropColumn("dbo.ChangeCommands", "ItemsTooLongNameIterator");
            DropColumn("dbo.SyncItems", "ItemsTooLongNameIterator");
        }
    }
}
