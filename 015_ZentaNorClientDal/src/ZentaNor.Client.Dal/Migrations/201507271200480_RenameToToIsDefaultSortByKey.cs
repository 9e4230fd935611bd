namespace ZentaNor.Client.Dal.Migrations
{
    using System;
    using System.CodeDom.Compiler;
    using System.Data.Entity.Migrations;
    using System.Data.Entity.Migrations.Infrastructure;
    using System.Resources;
    
    [GeneratedCode("EntityFramework.Migrations", "6.0.1-21010")]
    public sealed class RenameToToIsDefaultSortByKey : DbMigration, IMigrationMetadata
    {
        private readonly ResourceManager Resources = new ResourceManager(typeof(RenameToToIsDefaultSortByKey));
        
        string IMigrationMetadata.Id
        {
            get { return "201507271200480_RenameToToIsDefaultSortByKey"; }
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
            AddColumn("dbo.EchoingUserInfoes", "IsDefaultSortByKey", c => c.Boolean(nullable: false));
            DropColumn("dbo.EchoingUserInfoes", "IsDefaultSearchByKey");
        }
        
        public override void Down()
        {
            AddColumn("dbo.EchoingUserInfoes", "IsDefaultSearchByKey", c => c.Boolean(nullable: false));
            DropColumn("dbo.EchoingUserInfoes", "IsDefaultSortByKey");
        }
    }
}
