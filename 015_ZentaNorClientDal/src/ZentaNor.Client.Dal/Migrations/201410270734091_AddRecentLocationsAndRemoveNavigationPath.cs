/*
 * Moves per-user location tracking from a NavigationPath column on EchoingUserInfoes into a
 * separate RecentLocations table, and Down reverses both steps in the opposite order.
 */
namespace ZentaNor.Client.Dal.Migrations
{
    using System;
    using System.Data.Entity.Migrations;
    
    public partial class AddRecentLocationsAndRemoveNavigationPath : DbMigration
    {
        public override void Up()
        {
            // Every column is required, and UserId is indexed so that one user's rows can be found
            // without scanning the whole table.
            CreateTable(
                "dbo.RecentLocations",
                c => new
                    {
                        Id = c.Int(nullable: false, identity: true),
                        UserId = c.String(nullable: false, maxLength: 4000),
                        Name = c.String(nullable: false, maxLength: 4000),
                        RepositoryId = c.String(nullable: false, maxLength: 4000),
                        OrderIndex = c.Int(nullable: false),
                        LastAccessedOn = c.DateTime(nullable: false),
                    })
                .PrimaryKey(t => t.Id)
                .Index(t => t.UserId);
            DropColumn("dbo.EchoingUserInfoes", "NavigationPath");
        }
        
        public override void Down()
        {
            // The column comes back as a nullable string with no length limit, and the values it
            // held before are not restored.
            AddColumn("dbo.EchoingUserInfoes", "NavigationPath", c => c.String());
            DropIndex("dbo.RecentLocations", new[] { "UserId" });
            DropTable("dbo.RecentLocations");
        }
    }
}
