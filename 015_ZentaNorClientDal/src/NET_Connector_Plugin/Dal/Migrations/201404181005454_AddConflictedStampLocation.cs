/*
 * Migration that adds a non-nullable integer column, ConflictedStampLocation, to
 * dbo.DocumentEchoInfoes in Up and drops it again in Down.
 */
namespace ZentaNor.Client.Dal.Migrations
{
    using System.Data.Entity.Migrations;
    
    public partial class AddConflictedStampLocation : DbMigration
    {
        public override void Up()
        {
            AddColumn("dbo.DocumentEchoInfoes", "ConflictedStampLocation", c => c.Int(nullable: false));
        }
        
        public override void Down()
        {
            DropColumn("dbo.DocumentEchoInfoes", "ConflictedStampLocation");
        }
    }
}
