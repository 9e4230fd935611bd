namespace ZentaNor.Client.Dal.Migrations
{
    using System;
    using System.Data.Entity.Migrations;
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("EntityFramework.Migrations", "6.0.1-21010")]
    public sealed class AlterUserInfoEntityNavigationLocationToString : DbMigration, System.Data.Entity.Migrations.Infrastructure.IMigrationMetadata
    {
        public override void Up()
        {
            DropColumn("dbo.EchoingUserInfoes", "DefaultNavigationLocation");
            AddColumn("dbo.EchoingUserInfoes", "DefaultNavigationLocation", c => c.String(maxLength: 4000));
        }
        
        public override void Down()
        {
            DropColumn("dbo.EchoingUserInfoes", "DefaultNavigationLocation");
            AddColumn("dbo.EchoingUserInfoes", "DefaultNavigationLocation", c => c.Int(nullable: false));
        }
        
        string System.Data.Entity.Migrations.Infrastructure.IMigrationMetadata.Id
        {
            get { return "201509150946175_AlterUserInfoEntityNavigationLocationToString"; }
        }
        
        string System.Data.Entity.Migrations.Infrastructure.IMigrationMetadata.Source
        {
            get { return null; }
        }
        
        string System.Data.Entity.Migrations.Infrastructure.IMigrationMetadata.Target
        {
            get { return Resources.GetString("Target"); }
        }
        
        private readonly System.Resources.ResourceManager Resources = new System.Resources.ResourceManager(typeof(AlterUserInfoEntityNavigationLocationToString));
    }
}
