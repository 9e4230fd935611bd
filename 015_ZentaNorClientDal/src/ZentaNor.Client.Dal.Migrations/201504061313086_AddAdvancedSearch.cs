/*
 * Creates a table holding one Filters string per user and cabinet, and Down drops it again.
 */
namespace ZentaNor.Client.Dal.Migrations
{
    using System;
    using System.Data.Entity.Migrations;
    
    public partial class AddAdvancedSearch : DbMigration
    {
        public override void Up()
        {
            // The composite key on UserId and CabinetId allows at most one row per pair; Filters
            // is nullable with no length limit.
            CreateTable(
                "dbo.AdvancedSearchSettings",
                c => new
                    {
                        UserId = c.String(nullable: false, maxLength: 4000),
                        CabinetId = c.String(nullable: false, maxLength: 4000),
                        Filters = c.String(),
                    })
                .PrimaryKey(t => new { t.UserId, t.CabinetId });
            
        }
        
        public override void Down()
        {
            DropTable("dbo.AdvancedSearchSettings");
        }
    }
}
