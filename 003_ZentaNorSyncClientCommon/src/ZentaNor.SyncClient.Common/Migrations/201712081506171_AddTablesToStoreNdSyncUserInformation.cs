/*
 * Entity Framework code-first migration that adds three tables holding authenticated-user
 * key/value pairs and per-user sync records stored as JSON text. Up creates the tables and Down
 * drops them again.
 */
namespace ZentaNor.SyncClient.Common.Migrations
{
    using System;
    using System.Data.Entity.Migrations;
    
    public partial class AddTablesToStoreNdSyncUserInformation : DbMigration
    {
        public override void Up()
        {
            // A key/value store where the key is the required primary key and the value may be
            // null; both are capped at 4000 characters.
            CreateTable(
                "dbo.AuthenticatedUserInfoes",
                c => new
                {
                    Key = c.String(nullable: false, maxLength: 4000),
                    Value = c.String(maxLength: 4000),
                })
                .PrimaryKey(t => t.Key);
            
            // One row per user id, with the JSON and both timestamps kept as text rather than as
            // date columns.
            CreateTable(
                "dbo.NdSyncReplicas",
                c => new
                {
                    UserId = c.String(nullable: false, maxLength: 4000),
                    Json = c.String(maxLength: 4000),
                    CreatedTimestamp = c.String(maxLength: 4000),
                    UpdatedTimestamp = c.String(maxLength: 4000),
                })
                .PrimaryKey(t => t.UserId);
            
            CreateTable(
                "dbo.NdSyncUserInfoes",
                c => new
                {
                    Id = c.String(nullable: false, maxLength: 4000),
                    Json = c.String(maxLength: 4000),
                    CreatedTimestamp = c.String(maxLength: 4000),
                    UpdatedTimestamp = c.String(maxLength: 4000),
                })
                .PrimaryKey(t => t.Id);
            
        }
        
        public override void Down()
        {
            // Tables are dropped in reverse creation order; none of them has a foreign key, so the
            // order does not depend on any constraint.
            DropTable("dbo.NdSyncUserInfoes");
            DropTable("dbo.NdSyncReplicas");
            DropTable("dbo.AuthenticatedUserInfoes");
        }
    }
}
