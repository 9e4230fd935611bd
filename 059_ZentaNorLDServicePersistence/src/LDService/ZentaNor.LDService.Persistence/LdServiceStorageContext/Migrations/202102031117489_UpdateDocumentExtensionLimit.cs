/*
 * Removes the length limit on dbo.Documents.Extension while keeping it non-null, and Down restores
 * the 512-character limit.
 */
namespace ZentaNor.LDService.Persistence.LdServiceStorageContext.Migrations
{
    using System;
    using System.Data.Entity.Migrations;
    
    public partial class UpdateDocumentExtensionLimit : DbMigration
    {
        public override void Up()
        {
            AlterColumn("dbo.Documents", "Extension", c => c.String(nullable: false));
        }
        
        public override void Down()
        {
            // This fails if any stored extension is longer than 512 characters.
            AlterColumn("dbo.Documents", "Extension", c => c.String(nullable: false, maxLength: 512));
        }
    }
}
