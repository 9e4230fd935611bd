namespace ZentaNor.LDService.Persistence.LdServiceStorageContext.Migrations
{
    using System;
    using System.CodeDom.Compiler;
    using System.Data.Entity.Migrations;
    
    [GeneratedCode("EntityFramework.Migrations", "6.1.3-40302")]
    public sealed partial class Change_LifecycleState_to_Finalized : DbMigration
    {
        public override void Up()
        {
            AddColumn("dbo.Instance", "LifecycleState_IsFinalized", c => c.Boolean(nullable: false));
            DropColumn("dbo.Instance", "LifecycleState_IsFinalised");
        }
        
        public override void Down()
        {
            AddColumn("dbo.Instance", "LifecycleState_IsFinalised", c => c.Boolean(nullable: false));
            DropColumn("dbo.Instance", "LifecycleState_IsFinalized");
        }
    }
}
