/*
 * Migration that drops the Extension column from RecentlySyncedDocuments; Down re-adds it as a
 * string of up to 4000 characters, without restoring its former values.
 */
namespace ZentaNor.SyncClient.Common.Migrations
{
    using System;
    using System.Data.Entity.Migrations;
    
    public partial class DeleteExtensionColumnFromRecentlySyncedDocument : DbMigration
    {
        public override void Up()
        {
            DropColumn("dbo.RecentlySyncedDocuments", "Extension");
        }
        
        public override void Down()
        {
            AddColumn("dbo.RecentlySyncedDocuments", "Extension", c => c.String(maxLength: 4000));
        }
    }
}
