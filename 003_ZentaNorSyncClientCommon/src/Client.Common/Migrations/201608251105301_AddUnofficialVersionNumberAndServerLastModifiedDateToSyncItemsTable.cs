namespace ZentaNor.SyncClient.Common.Migrations
{
    using System;
    using System.Data.Entity.Migrations;
    using System.Resources;
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("EntityFramework.Migrations", "6.1.0-30225")]
    public sealed class AddUnofficialVersionNumberAndServerLastModifiedDateToSyncItemsTable : DbMigration, System.Data.Entity.Migrations.Infrastructure.IMigrationMetadata
    {
        private readonly ResourceManager Resources = new ResourceManager(typeof(AddUnofficialVersionNumberAndServerLastModifiedDateToSyncItemsTable));
        
        public override void Up()
        {
            AddColumn("dbo.SyncItems", "UnofficialVersionNumber", c => c.Int(nullable: true));
            AddColumn("dbo.SyncItems", "UnofficialVersionLastModifiedServerDateUtc", c => c.DateTime(nullable: true));
        }
        
        public override void Down()
        {
            DropColumn("dbo.SyncItems", "UnofficialVersionLastModifiedServerDateUtc");
            DropColumn("dbo.SyncItems", "UnofficialVersionNumber");
        }

        string System.Data.Entity.Migrations.Infrastructure.IMigrationMetadata.Id
        {
            get { return "201608251105301_AddUnofficialVersionNumberAndServerLastModifiedDateToSyncItemsTable"; }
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
