/*
 * Migration that removes the 4000-character limit from dbo.EchoingUserInfoes.NavigationPath in Up,
 * because String() is given no maxLength, and restores the limit in Down.
 */
namespace ZentaNor.Client.Dal.Migrations
{
    using System;
    using System.Data.Entity.Migrations;
    
    public partial class ExtendedNavigationPath : DbMigration
    {
        public override void Up()
        {
            AlterColumn("dbo.EchoingUserInfoes", "NavigationPath", c => c.String());
        }
        
        public override void Down()
        {
            AlterColumn("dbo.EchoingUserInfoes", "NavigationPath", c => c.String(maxLength: 4000));
        }
    }
}
