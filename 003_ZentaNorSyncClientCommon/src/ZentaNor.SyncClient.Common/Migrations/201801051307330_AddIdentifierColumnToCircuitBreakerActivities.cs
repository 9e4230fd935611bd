/*
 * Migration that adds a nullable SyncItemIdentifier text column of at most 14 characters to
 * CircuitBreakerActivities; Down drops the column along with any stored values.
 */
namespace ZentaNor.SyncClient.Common.Migrations
{
    using System;
    using System.Data.Entity.Migrations;
    
    public partial class AddIdentifierColumnToCircuitBreakerActivities : DbMigration
    {
        public override void Up()
        {
            AddColumn("dbo.CircuitBreakerActivities", "SyncItemIdentifier", c => c.String(maxLength: 14));
        }
        
        public override void Down()
        {
            DropColumn("dbo.CircuitBreakerActivities", "SyncItemIdentifier");
        }
    }
}
