/*
 * Adds a nullable CreatedBy string of up to 4000 characters to DocumentEchoInfoes, and Down drops
 * it along with any stored values.
 */
namespace ZentaNor.Client.Dal.Migrations
{
    using System;
    using System.Data.Entity.Migrations;
    
    public partial class AddCreatedBy : DbMigration
    {
        public override void Up()
        {
            AddColumn("dbo.DocumentEchoInfoes", "CreatedBy", c => c.String(maxLength: 4000));
        }
        
        public override void Down()
        {
            DropColumn("dbo.DocumentEchoInfoes", "CreatedBy");
        }
    }
}
