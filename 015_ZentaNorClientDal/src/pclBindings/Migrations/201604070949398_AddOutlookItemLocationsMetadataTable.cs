/*
 * Creates OutlookItemsLocationsMetadata with an identity key, required UserId and EntryId strings
 * capped at 4000 characters, and a required ZentanorUrl with no length given; Down drops the
 * table.
 */
namespace ZentaNor.Client.Dal.Migrations
{
    using System;
    using System.Data.Entity.Migrations;
    
    public partial class AddOutlookItemLocationsMetadataTable : DbMigration
    {
        public override void Up()
        {
            // No index or unique constraint is declared, so the schema allows repeated UserId and
            // EntryId pairs.
            CreateTable(
                "dbo.OutlookItemsLocationsMetadata",
                c => new
                    {
                        Id = c.Int(nullable: false, identity: true),
                        UserId = c.String(nullable: false, maxLength: 4000),
                        EntryId = c.String(nullable: false, maxLength: 4000),
                        ZentanorUrl = c.String(nullable: false),
                    })
                .PrimaryKey(t => t.Id);
            
        }
        
        public override void Down()
        {
            DropTable("dbo.OutlookItemsLocationsMetadata");
        }
    }
}
