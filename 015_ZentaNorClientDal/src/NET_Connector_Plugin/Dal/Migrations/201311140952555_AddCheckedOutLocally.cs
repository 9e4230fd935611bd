/*
 * Entity Framework migration that adds two columns to dbo.NdDocumentEchoInfoes in Up and drops
 * them again in Down.
 */
namespace ZentaNor.Client.Dal.Migrations
{
    using System;
    using System.Data.Entity.Migrations;

    public partial class AddCheckedOutLocally : DbMigration
    {
        public override void Up()
        {
            AddColumn("dbo.NdDocumentEchoInfoes", "CheckedOutUserId", c => c.String(maxLength: 4000));
            // The column is non-nullable, so existing rows get the default false when it is added.
            AddColumn("dbo.NdDocumentEchoInfoes", "IsCheckedOutLocally", c => c.Boolean(nullable: false, defaultValue: false));
        }
        
        public override void Down()
        {
            DropColumn("dbo.NdDocumentEchoInfoes", "IsCheckedOutLocally");
            DropColumn("dbo.NdDocumentEchoInfoes", "CheckedOutUserId");
        }
    }
}
