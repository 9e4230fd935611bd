namespace ZentaNor.LDService.Persistence.LdServiceStorageContext.Migrations
{
    using System;
    using System.CodeDom.Compiler;
    using System.Data.Entity.Infrastructure.Annotations;
    using System.Data.Entity.Migrations;
    using System.Data.Entity.Migrations.Infrastructure;
    using System.Data.Entity.Migrations.Builders;
    using System.Resources;
    
    [GeneratedCode("EntityFramework.Migrations", "6.4.4")]
    public sealed class DropOriginCustomProfileAttributesTable : DbMigration, IMigrationMetadata
    {
        private readonly ResourceManager Resources = new ResourceManager(typeof(DropOriginCustomProfileAttributesTable));
        
        public override void Up()
        {
            MigrationHelper.Logger.Trace("Drop 'dbo.CustomProfileAttributes_origin' table.");
            DropTable("dbo.CustomProfileAttributes_origin");
        }
        
        public override void Down()
        {
            throw new NotSupportedException("Downgrade migrations are not supported.");
        }

        string IMigrationMetadata.Id
        {
            get { return "202211221124005_DropOriginCustomProfileAttributesTable"; }
        }
        
        string IMigrationMetadata.Source
        {
            get { return null; }
        }
        
        string IMigrationMetadata.Target
        {
            get { return Resources.GetString("Target"); }
        }
    }
}
