namespace ZentaNor.Client.Dal.Migrations
{
    using System;
    using System.CodeDom.Compiler;
    using System.Data.Entity.Migrations;
    using System.Data.Entity.Migrations.Infrastructure;
    using System.Resources;
    
    [GeneratedCode("EntityFramework.Migrations", "6.0.1-21010")]
    public sealed class AddAttachmentStateAndType : DbMigration, IMigrationMetadata
    {
        private readonly ResourceManager Resources = new ResourceManager(typeof(AddAttachmentStateAndType));
        
        string IMigrationMetadata.Id
        {
            get { return "201701111345264_AddAttachmentStateAndType"; }
        }
        
        string IMigrationMetadata.Source
        {
            get { return null; }
        }
        
        string IMigrationMetadata.Target
        {
            get { return Resources.GetString("Target"); }
        }
        
        public override void Up()
        {
            AddColumn("dbo.DocumentAttachmentEchoInfoes", "Type", c => c.String(nullable: false, maxLength: 4000));
            AddColumn("dbo.DocumentAttachmentEchoInfoes", "StateValue", c => c.Int(nullable: false));
        }
        
        public override void Down()
        {
            DropColumn("dbo.DocumentAttachmentEchoInfoes", "StateValue");
            DropColumn("dbo.DocumentAttachmentEchoInfoes", "Type");
        }
    }
}
