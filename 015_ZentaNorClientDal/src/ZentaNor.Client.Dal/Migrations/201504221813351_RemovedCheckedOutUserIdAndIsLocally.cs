namespace ZentaNor.Client.Dal.Migrations
{
    using System;
    using System.CodeDom.Compiler;
    using System.Data.Entity.Migrations;
    using System.Data.Entity.Migrations.Infrastructure;
    using System.Resources;
    
    [GeneratedCode("EntityFramework.Migrations", "6.0.1-21010")]
    public sealed class RemovedCheckedOutUserIdAndIsLocally : DbMigration, IMigrationMetadata
    {
        private readonly ResourceManager Resources = new ResourceManager(typeof(RemovedCheckedOutUserIdAndIsLocally));
        
        string IMigrationMetadata.Id
        {
            get { return "201504221813351_RemovedCheckedOutUserIdAndIsLocally"; }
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
            DropColumn("dbo.NdDocumentEchoInfoes", "CheckedOutUserId");
            DropColumn("dbo.NdDocumentEchoInfoes", "IsCheckedOutLocally");
        }
        
        public override void Down()
        {
            AddColumn("dbo.NdDocumentEchoInfoes", "IsCheckedOutLocally", c => c.Boolean(nullable: false, defaultValue: false));
            AddColumn("dbo.NdDocumentEchoInfoes", "CheckedOutUserId", c => c.String(maxLength: 4000));
        }
    }
}
