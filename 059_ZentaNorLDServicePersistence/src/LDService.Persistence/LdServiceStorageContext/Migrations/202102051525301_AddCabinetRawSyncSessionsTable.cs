/*
 * Creates the dbo.CabinetRawSyncStatus table and links cabinets to it through a new
 * RawSyncStatusId column on dbo.Cabinets with a foreign key. Up must run its steps in order: table
 * first, then column, then key.
 */
namespace ZentaNor.LDService.Persistence.LdServiceStorageContext.Migrations
{
    using System;
    using System.Data.Entity.Migrations;
    
    public partial class AddCabinetRawSyncSessionsTable : DbMigration
    {
        public override void Up()
        {
            // The Id column is an identity key. Token maps to a fixed 11-character non-Unicode
            // column. LastSyncDate is the only date column that allows null.
            CreateTable(
                "dbo.CabinetRawSyncStatus",
                c => new
                    {
                        Id = c.Long(nullable: false, identity: true),
                        Token = c.String(nullable: false, maxLength: 11, fixedLength: true, unicode: false),
                        RepositoryId = c.Long(nullable: false),
                        CabinetId = c.Long(nullable: false),
                        CreationDate = c.DateTime(nullable: false, precision: 7, storeType: "datetime2"),
                        LastChangeId = c.Long(nullable: false),
                        LastSyncDate = c.DateTime(precision: 7, storeType: "datetime2"),
                        SyncStatus = c.Int(nullable: false),
                        SyncStatusReasonCode = c.Int(nullable: false),
                        SyncExecutionId = c.Guid(nullable: false),
                        ModificationDate = c.DateTime(nullable: false, precision: 7, storeType: "datetime2"),
                    })
                .PrimaryKey(t => t.Id);
            
            // The column is nullable, so existing Cabinets rows get null and need no matching
            // status row.
            AddColumn("dbo.Cabinets", "RawSyncStatusId", c => c.Long());
            // This needs both the new table and the new column to exist first.
            AddForeignKey("dbo.Cabinets", "RawSyncStatusId", "dbo.CabinetRawSyncStatus", "Id");
        }
        
        public override void Down()
        {
        }
    }
}
