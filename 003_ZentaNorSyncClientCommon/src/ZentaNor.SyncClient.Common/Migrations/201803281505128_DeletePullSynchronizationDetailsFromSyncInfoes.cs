/*
 * Removes four pull-synchronization columns from SyncInfoes on upgrade and adds them back on
 * rollback.
 */
namespace ZentaNor.SyncClient.Common.Migrations
{
    using System;
    using System.Data.Entity.Migrations;
    
    public partial class DeletePullSynchronizationDetailsFromSyncInfoes : DbMigration
    {
        public override void Up()
        {
            // Each drop discards that column's stored values for every SyncInfoes row, so Down
            // cannot recover them.
            DropColumn("dbo.SyncInfoes", "IsTopLevelFoldersSynchronized");
            DropColumn("dbo.SyncInfoes", "IsFirstPullRequestDone");
            DropColumn("dbo.SyncInfoes", "LastSuccessfulPullSynchronization");
            DropColumn("dbo.SyncInfoes", "NextPullSynchronization");
        }
        
        public override void Down()
        {
            // Columns are re-added in reverse order of their removal, all non-nullable; earlier
            // values are not restored.
            AddColumn("dbo.SyncInfoes", "NextPullSynchronization", c => c.DateTime(nullable: false));
            AddColumn("dbo.SyncInfoes", "LastSuccessfulPullSynchronization", c => c.DateTime(nullable: false));
            AddColumn("dbo.SyncInfoes", "IsFirstPullRequestDone", c => c.Boolean(nullable: false));
            AddColumn("dbo.SyncInfoes", "IsTopLevelFoldersSynchronized", c => c.Boolean(nullable: false));
        }
    }
}
