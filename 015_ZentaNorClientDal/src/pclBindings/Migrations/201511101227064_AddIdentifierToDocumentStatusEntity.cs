/*
 * Adds a nullable Identifier text column, up to 4000 characters, to DocumentStatusInfoes, so
 * existing rows simply get no value; Down drops it.
 */
namespace ZentaNor.Client.Dal.Migrations
{
    using System;
    using System.Data.Entity.Migrations;
    
    public partial class AddIdentifierToDocumentStatusEntity : DbMigration
    {
        public override void Up()
        {
            AddColumn("dbo.DocumentStatusInfoes", "Identifier", c => c.String(maxLength: 4000));
        }
        
        public override void Down()
        {
            DropColumn("dbo.DocumentStatusInfoes", "Identifier");
        }
    }
}
