/*
 * Removes LocalShortPathName from SyncItems and NdContainers on upgrade; rollback restores both as
 * nullable strings of up to 12 characters.
 */
namespace ZentaNor.SyncClient.Common.Migrations
{
    using System;
    using System.Data.Entity.Migrations;
    
    public partial class RemoveNdContainerAndSyncItemLocalShortPathNameColumns : DbMigration
    {
        public override void Up()
        {
            DropColumn("dbo.SyncItems", "LocalShortPathName");
            DropColumn("dbo.NdContainers", "LocalShortPathName");
        }
        
        public override void Down()
        {
            // Re-added columns start empty; the values dropped by Up are not recovered.
            AddColumn("dbo.NdContainers", "LocalShortPathName", c => c.String(maxLength: 12));
            AddColumn("dbo.SyncItems", "LocalShortPathName", c => c.String(maxLength: 12));
        }
    }
}
