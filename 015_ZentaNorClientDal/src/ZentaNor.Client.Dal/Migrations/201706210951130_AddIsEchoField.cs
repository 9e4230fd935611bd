/*
 * Adds a nullable Boolean IsEcho column with no default to the DocumentEchoInfoes and
 * DocumentAttachmentEchoInfoes tables, so existing rows hold null. Down drops both columns in
 * reverse order.
 */
namespace ZentaNor.Client.Dal.Migrations
{
    using System;
    using System.Data.Entity.Migrations;
    
    public partial class AddIsEchoField : DbMigration
    {
        public override void Up()
        {
            AddColumn("dbo.DocumentEchoInfoes", "IsEcho", c => c.Boolean());
            AddColumn("dbo.DocumentAttachmentEchoInfoes", "IsEcho", c => c.Boolean());
        }
        
        public override void Down()
        {
            DropColumn("dbo.DocumentAttachmentEchoInfoes", "IsEcho");
            DropColumn("dbo.DocumentEchoInfoes", "IsEcho");
        }
    }
}
