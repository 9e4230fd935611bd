/*
 * An Entity Framework code-based migration that moves the Identifier and FileName columns of
 * DocumentEchoInfoes into a new NdDocumentEchoInfoes table keyed by Id and links the two tables
 * with a cascading foreign key. It also drops the Description column and four other tables. Up
 * copies the data before it drops the source columns. Down restores only the structure, not the
 * data.
 */
namespace ZentaNor.Client.Dal.Migrations
{
    using System;
    using System.Data.Entity.Migrations;
    
    public partial class NormalizeDatabase : DbMigration
    {
        public override void Up()
        {
            CreateTable(
                "dbo.NdDocumentEchoInfoes",
                c => new
                    {
                        Id = c.String(nullable: false, maxLength: 4000),
                        Identifier = c.String(maxLength: 4000),
                        FileName = c.String(maxLength: 4000),
                    })
                .PrimaryKey(t => t.Id);
            
            // Id becomes non-nullable so it can reference the non-nullable primary key of
            // NdDocumentEchoInfoes, and it gets an index for the foreign key. Existing rows with a
            // null Id would make this step fail on the database.
            AlterColumn("dbo.DocumentEchoInfoes", "Id", c => c.String(nullable: false, maxLength: 4000));
            CreateIndex("dbo.DocumentEchoInfoes", "Id");
            // GROUP BY Id folds rows that share an Id into one, because the new primary key allows
            // only one row per Id. MIN picks each column separately, so the values may come from
            // different source rows: rows (A, x, f2) and (A, y, f1) give (A, x, f1). The INSERT
            // has no column list, so it depends on the column order Id, Identifier, FileName
            // created above. It must run before the foreign key, which needs every Id to exist in
            // the target, and before the drops, which remove the source data.
            Sql("INSERT INTO NdDocumentEchoInfoes SELECT Id, MIN(Identifier), MIN(FileName) FROM DocumentEchoInfoes GROUP BY Id");
            // With cascade delete, deleting an NdDocumentEchoInfoes row also deletes every
            // DocumentEchoInfoes row with that Id.
            AddForeignKey("dbo.DocumentEchoInfoes", "Id", "dbo.NdDocumentEchoInfoes", "Id", cascadeDelete: true);
            DropColumn("dbo.DocumentEchoInfoes", "Identifier");
            DropColumn("dbo.DocumentEchoInfoes", "FileName");
            // Description is dropped without being copied anywhere, so its values are lost.
            DropColumn("dbo.DocumentEchoInfoes", "Description");
            // These tables are dropped together with their rows. Down recreates only their schema.
            DropTable("dbo.ProfileAttributeDefinitions");
            DropTable("dbo.ProfileAttributes");
            DropTable("dbo.NdDocumentPermissions");
            DropTable("dbo.LookupItems");
        }
        
        /// <summary>
        /// Down mirrors Up in reverse. The re-added Identifier, FileName and Description columns
        /// stay null because no SQL copies the values back from NdDocumentEchoInfoes.
        /// </summary>
        public override void Down()
        {
            CreateTable(
                "dbo.LookupItems",
                c => new
                    {
                        Key = c.String(nullable: false, maxLength: 4000),
                        Value = c.String(maxLength: 4000),
                        DisplayName = c.String(maxLength: 4000),
                        OrderBy = c.Boolean(),
                        LastEntry = c.DateTime(),
                        Scope = c.String(maxLength: 4000),
                    })
                .PrimaryKey(t => t.Key);
            
            CreateTable(
                "dbo.NdDocumentPermissions",
                c => new
                    {
                        User = c.String(nullable: false, maxLength: 4000),
                        EchoLocalFileName = c.String(nullable: false, maxLength: 4000),
                        Email = c.String(maxLength: 4000),
                        Read = c.Boolean(nullable: false),
                        Write = c.Boolean(nullable: false),
                        CanDelete = c.Boolean(nullable: false),
                        DeleteAll = c.Boolean(nullable: false),
                        GrantToAll = c.Boolean(nullable: false),
                        Owner = c.Boolean(nullable: false),
                        Sharing = c.Boolean(nullable: false),
                        Discover = c.Boolean(),
                    })
                .PrimaryKey(t => new { t.User, t.EchoLocalFileName });
            
            CreateTable(
                "dbo.ProfileAttributes",
                c => new
                    {
                        Id = c.Int(nullable: false),
                        EchoLocalFileName = c.String(nullable: false, maxLength: 4000),
                        Name = c.String(maxLength: 4000),
                        Value = c.String(maxLength: 4000),
                        Type = c.String(maxLength: 4000),
                    })
                .PrimaryKey(t => new { t.Id, t.EchoLocalFileName });
            
            CreateTable(
                "dbo.ProfileAttributeDefinitions",
                c => new
                    {
                        Id = c.Int(nullable: false),
                        RepositoryId = c.String(nullable: false, maxLength: 4000),
                        Name = c.String(maxLength: 4000),
                        Size = c.Int(nullable: false),
                        Decimals = c.Int(nullable: false),
                        IsFormula = c.Boolean(nullable: false),
                        IsMultilineText = c.Boolean(nullable: false),
                        IsPrimaryKey = c.Boolean(nullable: false),
                        IsReadOnly = c.Boolean(nullable: false),
                        MinValue = c.Int(nullable: false),
                        MaxValue = c.Int(nullable: false),
                        MinTime = c.Int(nullable: false),
                        Modified = c.Boolean(nullable: false),
                    })
                .PrimaryKey(t => new { t.Id, t.RepositoryId });
            
            AddColumn("dbo.DocumentEchoInfoes", "Description", c => c.String(maxLength: 4000));
            AddColumn("dbo.DocumentEchoInfoes", "FileName", c => c.String(maxLength: 4000));
            AddColumn("dbo.DocumentEchoInfoes", "Identifier", c => c.String(maxLength: 4000));
            // The foreign key has to go before its index and before the referenced table is
            // dropped at the end.
            DropForeignKey("dbo.DocumentEchoInfoes", "Id", "dbo.NdDocumentEchoInfoes");
            DropIndex("dbo.DocumentEchoInfoes", new[] { "Id" });
            // Id becomes nullable again, as it was before Up.
            AlterColumn("dbo.DocumentEchoInfoes", "Id", c => c.String(maxLength: 4000));
            DropTable("dbo.NdDocumentEchoInfoes");
        }
    }
}
