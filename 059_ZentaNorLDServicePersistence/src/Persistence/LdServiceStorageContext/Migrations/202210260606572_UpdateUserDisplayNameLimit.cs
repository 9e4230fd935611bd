namespace ZentaNor.LDService.Persistence.LdServiceStorageContext.Migrations
{
    using System;
    using System.CodeDom.Compiler;
    using System.Data.Entity.Migrations;
    using System.Data.Entity.Migrations.Infrastructure;
    using System.Resources;
    
    [GeneratedCode("EntityFramework.Migrations", "6.4.4")]
    public sealed class UpdateUserDisplayNameLimit : DbMigration, IMigrationMetadata
    {
        public override void Up()
        {
            AlterColumn("dbo.Users", "DisplayName", c => c.String(nullable: false));
        }
        
        public override void Down()
        {
            AlterColumn("dbo.Users", "DisplayName", c => c.String(nullable: false, maxLength: 100));
        }
        
        string IMigrationMetadata.Id
        {
            get { return "202210260606572_UpdateUserDisplayNameLimit"; }
        }
        
        string IMigrationMetadata.Source
        {
            get { return null; }
        }
        
        string IMigrationMetadata.Target
        {
            get { return Resources.GetString("Target"); }
        }

        private readonly ResourceManager Resources = new ResourceManager(typeof(UpdateUserDisplayNameLimit));
    }
}
