/*
 * Adds a nullable MultipartUploadChecksum string column of at most 4000 characters to SyncItems.
 * Down drops it.
 */
namespace ZentaNor.SyncClient.Common.Migrations
{
    using System;
    using System.Data.Entity.Migrations;
    
    public sealed partial class AddMultipartUploadChecksum : DbMigration
    {
        public override void Up()
        {
            AddColumn("dbo.SyncItems", "MultipartUploadChecksum", c => c.String(maxLength: 4000));
        }
        
        public override void Down()
        {
            DropColumn("dbo.SyncItems", "MultipartUploadChecksum");
        }
    }
}
