/*
 * Adds a nullable, indexed BackupFileName column to DocumentEchoInfoes.
 */
namespace ZentaNor.Client.Dal.Migrations
{
    using System;
    using System.Data.Entity.Migrations;
    
    public partial class AddBackupFileNameToDocumentEchoInfoEntity : DbMigration
    {
        public override void Up()
        {
            AddColumn("dbo.DocumentEchoInfoes", "BackupFileName", c => c.String(nullable: true, maxLength: 4000));
            CreateIndex("dbo.DocumentEchoInfoes", "BackupFileName", name: "IX_DocumentEchoInfoes_BackupFileName");
        }
        
        public override void Down()
        {
            // The index is dropped before its column, reversing Up's order, since the column can't
            // be removed while the index still references it.
            DropIndex("dbo.DocumentEchoInfoes", "IX_DocumentEchoInfoes_BackupFileName");
            DropColumn("dbo.DocumentEchoInfoes", "BackupFileName");
        }
    }
}
