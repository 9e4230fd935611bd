/*
 * Widens the Description and Name columns of dbo.DocumentAttachments to unbounded strings, and
 * Down shrinks them back to 512 characters.
 */
namespace ZentaNor.LDService.Persistence.LdServiceStorageContext.Migrations
{
    using System;
    using System.Data.Entity.Migrations;
    
    public partial class ChangeDescriptionAndNameColumnsTypeInDocumentAttachmentsTableToNvarcharMax : DbMigration
    {
        public override void Up()
        {
            // A String() with no maxLength maps to nvarchar(max) on SQL Server.
            AlterColumn("dbo.DocumentAttachments", "Description", c => c.String());
            AlterColumn("dbo.DocumentAttachments", "Name", c => c.String());
        }
        
        public override void Down()
        {
            // This shrink fails if any stored value is longer than 512 characters.
            AlterColumn("dbo.DocumentAttachments", "Name", c => c.String(maxLength: 512));
            AlterColumn("dbo.DocumentAttachments", "Description", c => c.String(maxLength: 512));
        }
    }
}
