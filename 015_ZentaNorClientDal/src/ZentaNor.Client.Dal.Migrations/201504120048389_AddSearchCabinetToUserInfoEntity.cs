/*
 * Adds a nullable DefaultSearchCabinet string column of up to 4000 characters to
 * EchoingUserInfoes; Down drops it, losing any stored values.
 */
namespace ZentaNor.Client.Dal.Migrations
{
    using System;
    using System.Data.Entity.Migrations;
    
    public partial class AddSearchCabinetToUserInfoEntity : DbMigration
    {
        public override void Up()
        {
            AddColumn("dbo.EchoingUserInfoes", "DefaultSearchCabinet", c => c.String(maxLength: 4000));
        }
        
        public override void Down()
        {
            DropColumn("dbo.EchoingUserInfoes", "DefaultSearchCabinet");
        }
    }
}
