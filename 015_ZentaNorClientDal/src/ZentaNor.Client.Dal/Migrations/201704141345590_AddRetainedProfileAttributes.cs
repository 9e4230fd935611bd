namespace ZentaNor.Client.Dal.Migrations
{
    using System;
    using System.CodeDom.Compiler;
    using System.Data.Entity.Migrations;
    using System.Data.Entity.Migrations.Infrastructure;
    using System.Resources;
    
    [GeneratedCode("EntityFramework.Migrations", "6.0.1-21010")]
    public sealed class AddRetainedProfileAttributes : DbMigration, IMigrationMetadata
    {
        private readonly ResourceManager Resources = new ResourceManager(typeof(AddRetainedProfileAttributes));
        
        string IMigrationMetadata.Id
        {
            get { return "201704141345590_AddRetainedProfileAttributes"; }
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
            AddColumn("dbo.SuggestiveRecentLocations", "RetainedAttributes", c => c.String());
            AddColumn("dbo.SuggestiveRecentLocations", "CabinetId", c => c.String(maxLength: 4000));
        }
        
        public override void Down()
        {
            DropColumn("dbo.SuggestiveRecentLocations", "CabinetId");
            DropColumn("dbo.SuggestiveRecentLocations", "RetainedAttributes");
        }
    }
}
