using System;
using System.CodeDom.Compiler;
using System.Data.Entity;
using System.Data.Entity.Migrations;
using System.Data.Entity.Migrations.Infrastructure;
using System.Resources;

namespace ZentaNor.SyncClient.Common.Migrations
{
    [GeneratedCode("EntityFramework.Migrations", "6.1.0-30225")]
    public sealed class AddIncludeEmailsInTheActivityCenterSetting : DbMigration, IMigrationMetadata
    {
        private readonly ResourceManager Resources = new ResourceManager(typeof(AddIncludeEmailsInTheActivityCenterSetting));
        
        string IMigrationMetadata.Id
        {
            get { return "201703281338011_AddIncludeEmailsInTheActivityCenterSetting"; }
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
            AddColumn("dbo.SyncInfoes", "IncludeEmailsInTheActivityCenter", c => c.Boolean(nullable: false, defaultValue: true));
        }
        
        public override void Down()
        {
            DropColumn("dbo.SyncInfoes", "IncludeEmailsInTheActivityCenter");
        }
    }
}
