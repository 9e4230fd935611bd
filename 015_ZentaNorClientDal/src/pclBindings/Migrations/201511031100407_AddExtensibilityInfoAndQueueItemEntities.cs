/*
 * Creates two tables that each have an identity integer primary key. One holds queued task rows,
 * made of required strings and an integer status, and the other holds key/value string pairs. Down
 * removes both tables again.
 */
namespace ZentaNor.Client.Dal.Migrations
{
    using System;
    using System.Data.Entity.Migrations;
    
    public partial class AddExtensibilityInfoAndQueueItemEntities : DbMigration
    {
        public override void Up()
        {
            // Every string column here is required and capped at 4000 characters, and Status is a
            // required integer, so each insert must supply all fields.
            CreateTable(
                "dbo.TaskQueueInfoes",
                c => new
                    {
                        Id = c.Int(nullable: false, identity: true),
                        Name = c.String(nullable: false, maxLength: 4000),
                        InterfaceUri = c.String(nullable: false, maxLength: 4000),
                        ParameterJson = c.String(nullable: false, maxLength: 4000),
                        TypeUri = c.String(nullable: false, maxLength: 4000),
                        TaskActionViewModelTypeUri = c.String(nullable: false, maxLength: 4000),
                        Status = c.Int(nullable: false),
                    })
                .PrimaryKey(t => t.Id);
            
            CreateTable(
                "dbo.ExtensibilityInfoes",
                c => new
                    {
                        Id = c.Int(nullable: false, identity: true),
                        Key = c.String(nullable: false, maxLength: 4000),
                        Value = c.String(nullable: false, maxLength: 4000),
                    })
                .PrimaryKey(t => t.Id);
            
        }
        
        public override void Down()
        {
            // The tables are dropped in the reverse order of their creation in Up. Neither
            // declares a foreign key, so the order does not change the outcome.
            DropTable("dbo.ExtensibilityInfoes");
            DropTable("dbo.TaskQueueInfoes");
        }
    }
}
