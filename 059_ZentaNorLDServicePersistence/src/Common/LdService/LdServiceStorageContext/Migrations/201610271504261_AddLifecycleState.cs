namespace ZentaNor.LDService.Persistence.LdServiceStorageContext.Migrations
{
    using System.CodeDom.Compiler;
    using System.Data.Entity.Migrations;
    
    [GeneratedCode("EntityFramework.Migrations", "6.1.3-40302")]
    public sealed partial class AddLifecycleState : DbMigration
    {
        public override void Up()
        {
            AddColumn("dbo.Instance", "LifecycleState", c => c.Int(nullable: false));
        }
        
        public override void Down()
        {
            DropColumn("dbo.Instance", "LifecycleState");
        }
    }
}
