/*
 * Adds a non-nullable boolean ItemHasTooLongName column to the SyncItems, ChangeCommands and
 * NdContainers tables. Down removes the columns from the same three tables in reverse order.
 */
namespace ZentaNor.SyncClient.Common.Migrations
{
    using System;
    using System.Data.Entity.Migrations;
    
    public sealed partial class AddItemHasTooLongName : DbMigration
    {
        public override void Up()
        {
            AddColumn("dbo.SyncItems", "ItemHasTooLongName", c => c.Boolean(nullable: false));
            AddColumn("dbo.ChangeCommands", "ItemHasTooLongName", c => c.Boolean(nullable: false));
            AddColumn("dbo.NdContainers", "ItemHasTooLongName", c => c.Boolean(nullable: false));
        }
        
        public override void Down()
        {
            DropColumn("dbo.NdContainers", "ItemHasTooLongName");
            DropColumn("dbo.ChangeCommands", "ItemHasTooLongName");
            DropColumn("dbo.SyncItems", "ItemHasTooLongName");
        }
    }
}
