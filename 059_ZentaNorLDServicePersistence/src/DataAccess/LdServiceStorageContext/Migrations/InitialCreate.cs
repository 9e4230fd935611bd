/*
 * Builds and removes the initial database schema as an Entity Framework code-first migration. Up
 * creates a File table keyed on user, organisation and file id, plus two child tables,
 * FileSavedState and Link, that reference it through those same three columns. It also creates two
 * standalone tables, MailMessage and RenviDex. Down undoes all of this in reverse dependency
 * order: constraints first, then indexes, then tables.
 */
namespace ZentaNor.LDService.Persistence.LdServiceStorageContext.Migrations
{
    using System;
    using System.Data.Entity.Migrations;
    
    public partial class InitialCreate : DbMigration
    {
        public override void Up()
        {
            // File is created first because the foreign keys declared on the following tables need
            // it to exist. Its identity Id is not part of the primary key. The key is the
            // composite (UserId, OrgId, FileId), so the same FileId may appear under different
            // user and organisation pairs.
            CreateTable(
                "dbo.File",
                c => new
                    {
                        Id = c.Int(nullable: false, identity: true),
                        UserId = c.Int(nullable: false),
                        OrgId = c.Int(nullable: false),
                        FileId = c.String(nullable: false, maxLength: 256),
                        FilePath = c.String(),
                        FileName = c.String(maxLength: 250),
                        FileExtension = c.String(maxLength: 250),
                        IsDeleted = c.Boolean(),
                        Timestamp = c.DateTime(nullable: false),
                        Version = c.Long(nullable: false),
                    })
                .PrimaryKey(t => new { t.UserId, t.OrgId, t.FileId });
            
            // Its FileId has the same 256 length as File's key column, so the composite foreign
            // key can match. With cascadeDelete, deleting a File row also deletes its saved-state
            // rows. The index begins with the three foreign-key columns, followed by DmsFileId.
            CreateTable(
                "dbo.FileSavedState",
                c => new
                    {
                        Id = c.Int(nullable: false, identity: true),
                        UserId = c.Int(nullable: false),
                        OrgId = c.Int(nullable: false),
                        FileId = c.String(nullable: false, maxLength: 256),
                        DmsFileId = c.String(nullable: false, maxLength: 512),
                        IsProtected = c.Boolean(nullable: false),
                        IsSaved = c.Boolean(nullable: false),
                        IsTracking = c.Boolean(nullable: false),
                        Version = c.Long(nullable: false),
                        Timestamp = c.DateTime(nullable: false),
                    })
                .PrimaryKey(t => t.Id)
                .ForeignKey("dbo.File", t => new { t.UserId, t.OrgId, t.FileId }, cascadeDelete: true)
                .Index(t => new { t.UserId, t.OrgId, t.FileId, t.DmsFileId });
            
            // Link uses the same cascading composite foreign key as FileSavedState. LinkId is
            // nullable, and the table's own key is the identity Id.
            CreateTable(
                "dbo.Link",
                c => new
                    {
                        Id = c.Int(nullable: false, identity: true),
                        UserId = c.Int(nullable: false),
                        OrgId = c.Int(nullable: false),
                        LinkId = c.String(maxLength: 100),
                        FileId = c.String(nullable: false, maxLength: 256),
                        SharedBy = c.String(maxLength: 250),
                        SharedTo = c.String(maxLength: 250),
                        IsRevoked = c.Boolean(),
                        LinkType = c.String(nullable: false, maxLength: 40),
                        CreatedOn = c.DateTime(nullable: false),
                    })
                .PrimaryKey(t => t.Id)
                .ForeignKey("dbo.File", t => new { t.UserId, t.OrgId, t.FileId }, cascadeDelete: true)
                .Index(t => new { t.UserId, t.OrgId, t.FileId });
            
            // MailMessage has no foreign key and stands apart from File. Its key is (UserId,
            // OrgId, MessageId). DateSent and DateReceived are stored as strings of up to 512
            // characters, not as date columns.
            CreateTable(
                "dbo.MailMessage",
                c => new
                    {
                        UserId = c.Int(nullable: false),
                        OrgId = c.Int(nullable: false),
                        MessageId = c.String(nullable: false, maxLength: 512),
                        Subject = c.String(nullable: false, maxLength: 512),
                        From = c.String(maxLength: 512),
                        To = c.String(maxLength: 512),
                        Cc = c.String(maxLength: 512),
                        Attachments = c.String(maxLength: 512),
                        DateSent = c.String(maxLength: 512),
                        DateReceived = c.String(maxLength: 512),
                        IsSaved = c.Boolean(nullable: false),
                        IsSavedGroup = c.Boolean(nullable: false),
                        IsSavedMail = c.Boolean(nullable: false),
                        IsSavedAttachment = c.Boolean(nullable: false),
                        IsProtected = c.Boolean(),
                        Timestamp = c.DateTime(nullable: false),
                    })
                .PrimaryKey(t => new { t.UserId, t.OrgId, t.MessageId });
            
            // The string key is limited to 11 characters, and a separate unique index is declared
            // on that same Id column.
            CreateTable(
                "dbo.RenviDex",
                c => new
                    {
                        Id = c.String(nullable: false, maxLength: 11),
                        Version = c.Int(nullable: false),
                        Updated = c.DateTime(nullable: false),
                    })
                .PrimaryKey(t => t.Id)
                .Index(t => t.Id, unique: true);
        }
        
        /// <summary>
        /// Each step removes something that a later step would otherwise be blocked by, so the
        /// order is the reverse of what Up created.
        /// </summary>
        public override void Down()
        {
            // The foreign keys must go before File is dropped, because a table that is still
            // referenced by constraints cannot be dropped.
            DropForeignKey("dbo.FileSavedState", new[] { "UserId", "OrgId", "FileId" }, "dbo.File");
            DropForeignKey("dbo.Link", new[] { "UserId", "OrgId", "FileId" }, "dbo.File");
            DropIndex("dbo.RenviDex", new[] { "Id" });
            DropIndex("dbo.Link", new[] { "UserId", "OrgId", "FileId" });
            DropIndex("dbo.FileSavedState", new[] { "UserId", "OrgId", "FileId", "DmsFileId" });
            // Link and FileSavedState are dropped before File, which goes last.
            DropTable("dbo.RenviDex");
            DropTable("dbo.MailMessage");
            DropTable("dbo.Link");
            DropTable("dbo.FileSavedState");
            DropTable("dbo.File");
        }
    }
}
