/*
 * Creates RecentProfileTemplates, keyed by an identity Id and indexed on the User and Cabinet
 * pair, and RecentProfileAttributes, whose rows each belong to one template. Down removes the
 * foreign key, then the indexes, then both tables with the child first.
 */
namespace ZentaNor.Client.Dal.Migrations
{
    using System;
    using System.Data.Entity.Migrations;
    
    public partial class AddRecentProfileTemplate : DbMigration
    {
        public override void Up()
        {
            CreateTable(
                "dbo.RecentProfileTemplates",
                c => new
                    {
                        Id = c.Int(nullable: false, identity: true),
                        User = c.String(nullable: false, maxLength: 4000),
                        Cabinet = c.String(nullable: false, maxLength: 4000),
                    })
                .PrimaryKey(t => t.Id)
                .Index(t => new { t.User, t.Cabinet });
            
            // Each attribute row points at a template through RecentProfileTemplateEntityId, and
            // cascadeDelete means that deleting a template also deletes its attributes. Only
            // StringValue is capped at 4000 characters, PropertyName has no limit and
            // LastAccessedOn may be null.
            CreateTable(
                "dbo.RecentProfileAttributes",
                c => new
                    {
                        Id = c.Int(nullable: false, identity: true),
                        RecentProfileTemplateEntityId = c.Int(nullable: false),
                        AttributeId = c.Int(nullable: false),
                        PropertyIndex = c.Int(nullable: false),
                        PropertyName = c.String(),
                        LastAccessedOn = c.DateTime(),
                        StringValue = c.String(maxLength: 4000),
                    })
                .PrimaryKey(t => t.Id)
                .ForeignKey("dbo.RecentProfileTemplates", t => t.RecentProfileTemplateEntityId, cascadeDelete: true)
                .Index(t => t.RecentProfileTemplateEntityId);
        }
        
        public override void Down()
        {
            // The constraint is dropped first so that neither table is still referenced when it is
            // removed.
            DropForeignKey("dbo.RecentProfileAttributes", "RecentProfileTemplateEntityId", "dbo.RecentProfileTemplates");
            DropIndex("dbo.RecentProfileAttributes", new[] { "RecentProfileTemplateEntityId" });
            DropIndex("dbo.RecentProfileTemplates", new[] { "User", "Cabinet" });
            DropTable("dbo.RecentProfileAttributes");
            DropTable("dbo.RecentProfileTemplates");
        }
    }
}
