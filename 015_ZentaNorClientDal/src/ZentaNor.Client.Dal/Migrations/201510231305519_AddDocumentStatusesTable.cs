/*
 * An Entity Framework 6 code-first migration that creates the document status tables and removes
 * them again. Up creates the parent DocumentStatusInfoes table before DocumentVersionStatuses,
 * because the child's foreign key on DocumentId must point at a primary key that already exists.
 * Down undoes these steps in reverse order.
 */
namespace ZentaNor.Client.Dal.Migrations
{
    using System;
    using System.Data.Entity.Migrations;
    
    public partial class AddDocumentStatusesTable : DbMigration
    {
        public override void Up()
        {
            // Each document gets one row, keyed by its string Id. CurrentVersionNumber is
            // required, while the path, creation date and user may be null.
            CreateTable(
                "dbo.DocumentStatusInfoes",
                c => new
                    {
                        Id = c.String(nullable: false, maxLength: 4000),
                        DocumentName = c.String(nullable: false, maxLength: 4000),
                        FullPath = c.String(maxLength: 4000),
                        DateCreated = c.DateTime(),
                        CurrentVersionNumber = c.Long(nullable: false),
                        UserId = c.String(maxLength: 4000),
                    })
                .PrimaryKey(t => t.Id);
            
            // The composite key allows one status row for each combination of document, version
            // number and UserId, so a repeated combination is rejected. The required integer and
            // tick columns default to 0 when an insert leaves them out.
            CreateTable(
                "dbo.DocumentVersionStatuses",
                c => new
                    {
                        DocumentId = c.String(nullable: false, maxLength: 4000),
                        VersionNumber = c.Int(nullable: false),
                        StatusName = c.String(nullable: false, maxLength: 4000),
                        StatusValue = c.String(nullable: false, maxLength: 4000),
                        DateModifiedTicks = c.Long(nullable: false, defaultValue: 0L),
                        UserId = c.Int(nullable: false, defaultValue: 0),
                        UserDateModifiedTicks = c.Long(nullable: false, defaultValue: 0L),
                        UserFullName = c.String(),
                        ReviewerId = c.Int(nullable: false, defaultValue: 0),
                        ReviewerDateModifiedTicks = c.Long(nullable: false, defaultValue: 0L),
                        ReviewerFullName = c.String(),
                        ApproverId = c.Int(nullable: false, defaultValue: 0),
                        ApproverDateModifiedTicks = c.Long(nullable: false, defaultValue: 0L),
                        ApproverFullName = c.String(),
                    })
                .PrimaryKey(t => new { t.DocumentId, t.VersionNumber, t.UserId })
                .ForeignKey("dbo.DocumentStatusInfoes", t => t.DocumentId)
                .Index(t => t.DocumentId);
            
        }
        
        public override void Down()
        {
            // The foreign key and its index are removed before the child table. The parent table
            // is dropped last because the child referenced it.
            DropForeignKey("dbo.DocumentVersionStatuses", "DocumentId", "dbo.DocumentStatusInfoes");
            DropIndex("dbo.DocumentVersionStatuses", new[] { "DocumentId" });
            DropTable("dbo.DocumentVersionStatuses");
            DropTable("dbo.DocumentStatusInfoes");
        }
    }
}
