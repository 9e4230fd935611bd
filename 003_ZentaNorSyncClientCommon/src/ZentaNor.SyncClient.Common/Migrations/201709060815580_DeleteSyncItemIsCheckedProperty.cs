namespace ZentaNor.SyncClient.Common.Migrations
{
    using System;
    using System.CodeDom.Compiler;
    using System.Data.Entity.Migrations;
    using System.Data.Entity.Migrations.Infrastructure;
    using System.Resources;
    
    [GeneratedCode("EntityFramework.Migrations", "6.1.0-30225")]
    public sealed class DeleteSyncItemIsCheckedProperty : DbMigration, IMigrationMetadata
    {
        public override void Up()
        {
            DropColumn("dbo.SyncItems", "IsChecked");
        }
        
        public override void Down()
        {
            AddColumn("dbo.SyncItems", "IsChecked", c => c.Boolean(nullable: false, defaultValue: true));
        }
        
        string IMigrationMetadata.Id
        {
            get { return "201709060815580_DeleteSyncItemIsCheckedProperty"; }
        }
        
        string IMigrationMetadata.Source
        {
            get { return null; }
        }
        
        string IMigrationMetadata.Target
        {
            get { return Resources.GetString("Target"); }
        }
        
        private readonly ResourceManager Resources = new ResourceManager(typeof(DeleteSyncItemIsCheckedProperty));
    }
}
