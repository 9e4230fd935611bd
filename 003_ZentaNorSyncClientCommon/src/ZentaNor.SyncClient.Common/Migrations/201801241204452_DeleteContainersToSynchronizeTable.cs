/*
 * Drops the ContainersToSynchronize table on upgrade and recreates it, empty, on rollback.
 */
namespace ZentaNor.SyncClient.Common.Migrations
{
    using System;
    using System.Data.Entity.Migrations;
    
    public partial class DeleteContainersToSynchronizeTable : DbMigration
    {
        public override void Up()
        {
            DropTable("dbo.ContainersToSynchronize");
        }
        
        public override void Down()
        {
            // Rows dropped by Up are not restored; EnvelopeId and UserId together form the
            // composite key, one row per pair.
            CreateTable(
                "dbo.ContainersToSynchronize",
                c => new
                    {
                        EnvelopeId = c.String(nullable: false, maxLength: 4000),
                        UserId = c.String(nullable: false, maxLength: 4000),
                    })
                .PrimaryKey(t => new { t.EnvelopeId, t.UserId });
        }
    }
}
