/*
 * Adds a nullable LocalShortPathName column, at most 12 characters, to SyncItems and NdContainers;
 * rollback drops both.
 */
namespace ZentaNor.SyncClient.Common.Migrations
{
    using System;
    using System.Data.Entity.Migrations;
    
    public partial class ExtendNdContainersAndSyncItemsWithLocalShortPathNameColumn : DbMigration
    {
        public override void Up()
        {
            AddColumn("dbo.SyncItems", "LocalShortPathName", c => c.String(maxLength: 12));
            AddColumn("dbo.NdContainers", "LocalShortPathName", c => c.String(maxLength: 12));
        }
        
        public override void Down()
        {
            // Drops run in reverse order of the adds, and any stored names are lost.
            DropColumn("dbo.NdContainers", "LocalShortPathName");
            DropColumn("dbo.SyncItems", "LocalShortPathName");
        }
    }
}
