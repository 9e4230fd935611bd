namespace ZentaNor.SyncClient.Common.Migrations
{
    using System;
    using System.Data.Entity.Migrations;
    using System.Resources;
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("EntityFramework.Migrations", "6.1.0-30225")]
    public sealed class ExtendChangeCommandsTableWithNewProperties : DbMigration, System.Data.Entity.Migrations.Infrastructure.IMigrationMetadata
    {
        private readonly ResourceManager Resources = new ResourceManager(typeof(ExtendChangeCommandsTableWithNewProperties));
        
        public override void Up()
        {
            AddColumn("dbo.ChangeCommands", "ItemIdentifier", c => c.String(maxLength: 14));
            AddColumn("dbo.ChangeCommands", "ItemCreatedDate", c => c.DateTime());
            AddColumn("dbo.ChangeCommands", "ItemModifiedDate", c => c.DateTime());
            AddColumn("dbo.ChangeCommands", "OfficialVersionNumber", c => c.Int(nullable: false));
        }
        
        public override void Down()
        {
            DropColumn("dbo.ChangeCommands", "OfficialVersionNumber");
            DropColumn("dbo.ChangeCommands", "ItemModifiedDate");
            DropColumn("dbo.ChangeCommands", "ItemCreatedDate");
            DropColumn("dbo.ChangeCommands", "ItemIdentifier");
        }

        string System.Data.Entity.Migrations.Infrastructure.IMigrationMetadata.Id
        {
            get { return "201608291132130_ExtendChangeCommandsTableWithNewProperties"; }
        }
        
        string System.Data.Entity.Migrations.Infrastructure.IMigrationMetadata.Source
        {
            get { return null; }
        }
        
        string System.Data.Entity.Migrations.Infrastructure.IMigrationMetadata.Target
        {
            get { return Resources.GetString("Target"); }
        }
    }
}
