/*
 * Adds a required OpenedUtcTicks long column to CheckedOutDocInfoes; Down drops it again.
 */
namespace ZentaNor.Client.Dal.Migrations
{
    using System.Data.Entity.Migrations;
    
    public partial class AddOpenedTicksToCheckoutList : DbMigration
    {
        public override void Up()
        {
            // No explicit default value is supplied for existing rows.
            AddColumn("dbo.CheckedOutDocInfoes", "OpenedUtcTicks", c => c.Long(nullable: false));
        }
        
        public override void Down()
        {
            DropColumn("dbo.CheckedOutDocInfoes", "OpenedUtcTicks");
        }
    }
}
