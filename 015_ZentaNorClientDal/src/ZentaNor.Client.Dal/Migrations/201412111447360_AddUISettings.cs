/*
 * Creates a UISettings table of name and value pairs, and Down drops its index and then the table.
 */
namespace ZentaNor.Client.Dal.Migrations
{
    using System;
    using System.Data.Entity.Migrations;
    
    public partial class AddUISettings : DbMigration
    {
        public override void Up()
        {
            // Setting is the key, so each name occurs only once, while Value may be null and has
            // no length limit.
            CreateTable(
                "dbo.UISettings",
                c => new
                    {
                        Setting = c.String(nullable: false, maxLength: 4000),
                        Value = c.String(),
                    })
                .PrimaryKey(t => t.Setting)
                .Index(t => t.Setting, unique: true);
        }
        
        public override void Down()
        {
            DropIndex("dbo.UISettings", new[] { "Setting" });
            DropTable("dbo.UISettings");
        }
    }
}
