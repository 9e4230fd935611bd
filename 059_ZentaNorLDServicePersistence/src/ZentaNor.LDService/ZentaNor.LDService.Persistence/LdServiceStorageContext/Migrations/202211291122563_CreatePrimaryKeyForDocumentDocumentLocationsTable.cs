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
    public sealed class CreatePrimaryKeyForDocumentDocumentLocationsTable : DbMigration, IMigrationMetadata
    {
        private readonly ResourceManager Resources = new ResourceManager(typeof(CreatePrimaryKeyForDocumentDocumentLocationsTable));
        
        public override void Up()
        {
            MigrationHelper.Logger.Trace("Add primary key for dbo.DocumentDocumentLocations table.");
            AddPrimaryKey("dbo.DocumentDocumentLocations", new string[]{"Document_Id","DocumentLocation_EnvelopeId"});
        }
        
        public override void Down()
        {
            throw new NotSupportedException("Downgrade migrations are not supported.");
        }

        string IMigrationMetadata.Id
        {
            get { return "202211291122563_CreatePrimaryKeyForDocumentDocumentLocationsTable"; }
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
