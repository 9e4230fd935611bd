namespace ZentaNor.LDService.Persistence.LdServiceStorageContext.Migrations
{
    using System;
    using System.CodeDom.Compiler;
    using System.Data.Entity.Migrations;
    
    [GeneratedCode("EntityFramework.Migrations", "6.1.3-40302")]
    public sealed partial class AddExecutionFlags : DbMigration
    {
        public override void Up()
        {
            AddColumn("dbo.SqlWorkflowTransaction", "ExecutedActivity", c => c.Boolean());
            AddColumn("dbo.SqlWorkflowTransaction", "ScheduledActivity", c => c.Boolean());
        }
        
        public override void Down()
        {
            DropColumn("dbo.SqlWorkflowTransaction", "ScheduledActivity");
            DropColumn("dbo.SqlWorkflowTransaction", "ExecutedActivity");
        }
    }
}
