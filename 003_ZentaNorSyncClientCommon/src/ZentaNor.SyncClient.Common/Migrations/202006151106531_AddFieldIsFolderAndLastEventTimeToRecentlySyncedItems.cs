/*
 * Adds two non-nullable columns to RecentlySyncedDocuments: an IsFolder flag and
 * LastEventDateUtcTicks, stored as a long. Down drops them in the reverse order.
 */
namespace ZentaNor.SyncClient.Common.Migrations
{
    using System;
    using System.Data.Entity.Migrations;
    
    public sealed partial class AddFieldIsFolderAndLastEventTimeToRecentlySyncedItems : DbMigration
    {
        public override void Up()
        {
            AddColumn("dbo.RecentlySyncedDocuments", "IsFolder", c => c.Boolean(nullable: false));
            AddColumn("dbo.RecentlySyncedDocuments", "LastEventDateUtcTicks", c => c.Long(nullable: false));
        }
        
        public override void Down()
        {
            DropColumn("dbo.RecentlySyncedDocuments", "LastEventDateUtcTicks");
            DropColumn("dbo.RecentlySyncedDocuments", "IsFolder");
        }
    }
}
