/*
 * Migration that removes the FileOperations table. Up drops the table and its rows, while Down
 * rebuilds only the empty schema.
 */
namespace ZentaNor.SyncClient.Common.Migrations
{
    using System;
    using System.Data.Entity.Migrations;
    
    public partial class DeleteFileOperationsTable : DbMigration
    {
        public override void Up()
        {
            DropTable("dbo.FileOperations");
        }
        
        public override void Down()
        {
            // The table is recreated with a composite primary key of UserId and Id, so an Id only
            // has to be unique within one user.
            CreateTable(
                "dbo.FileOperations",
                c => new
                {
                    UserId = c.String(nullable: false, maxLength: 4000),
                    Id = c.String(nullable: false, maxLength: 4000),
                    MessageType = c.Int(nullable: false),
                    Labels = c.String(maxLength: 4000),
                    SerializedObject = c.DateTime(),
                    SerializedSyncItemType = c.String(nullable: false, maxLength: 128),
                })
                .PrimaryKey(t => new { t.UserId, t.Id });
            
        }
    }
}
