/*
 * Migration that adds a Cabinet column to dbo.NdDocumentEchoInfoes and creates
 * dbo.NdProfileAttributes, where each row is tied to one document through DocId; Down removes both
 * again.
 */
namespace ZentaNor.Client.Dal.Migrations
{
    using System;
    using System.Data.Entity.Migrations;
    
    public partial class AddedCachingOfProfileAttributes : DbMigration
    {
        public override void Up()
        {
            this.AddColumn("dbo.NdDocumentEchoInfoes", "Cabinet", c => c.String(maxLength: 4000));
            this.CreateTable(
                "dbo.NdProfileAttributes",
                c => new {
                    AttributeId = c.Int(nullable: false),
                    DocId = c.String(nullable: false, maxLength: 4000),
                    Value = c.String(maxLength: 4000),
                    Name = c.String(maxLength: 4000),
                    Type = c.String(maxLength: 4000),
                    Required = c.Boolean(nullable: false)
                })
                .PrimaryKey(t => new {t.AttributeId, t.DocId})
                .ForeignKey("dbo.NdDocumentEchoInfoes", t => t.DocId, cascadeDelete: true)
                .Index(t => t.DocId);
            
        }
        
        public override void Down()
        {
            this.DropColumn("dbo.NdDocumentEchoInfoes", "Cabinet");
            // The foreign key and the index are dropped before the table, which undoes what
            // CreateTable added.
            this.DropForeignKey("dbo.NdProfileAttributes", "DocId", "dbo.NdDocumentEchoInfoes");
            this.DropIndex("dbo.NdProfileAttributes", new[] {"DocId"});
            this.DropTable("dbo.NdProfileAttributes");
        }
    }
}
