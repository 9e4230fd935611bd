/*
 * Migration that adds a non-nullable integer ModificationSource column to RecentlySyncedDocuments;
 * Down drops it together with its stored values.
 */
namespace ZentaNor.SyncClient.Common.Migrations
{
    using System.Data.Entity.Migrations;
    
    public partial class AddModificationSourceColumnToRecentlySyncedDocuments : DbMigration
    {
        public override void Up()
        {
            AddColumn("dbo.RecentlySyncedDocuments", "ModificationSource", c => c.Int(nullable: false));
        }
        
        public override void Down()
        {
            DropColumn("dbo.RecentlySyncedDocuments", "ModificationSource");
        }
    }
}
