namespace ZentaNor.LDService.Persistence.LdServiceStorageContext.Migrations
{
    using System.CodeDom.Compiler;
    using System.Data.Entity.Infrastructure.Annotations;
    using System.Data.Entity.Migrations;
    using System.Data.Entity.Migrations.Infrastructure;
    using System.Data.Entity.Migrations.Builders;
    using System.Resources;
    
    [GeneratedCode("EntityFramework.Migrations", "6.4.4")]
    public sealed class MigrateDocumentVersionsTableToBigIntIdentity : DbInsertIntoSelectFromDataMigration, IMigrationMetadata
    {
        private readonly ResourceManager Resources = new ResourceManager(typeof(MigrateDocumentVersionsTableToBigIntIdentity));
        
        public MigrateDocumentVersionsTableToBigIntIdentity() : base("DocumentVersions", "dbo.Documents", false, "Id")
        {
            Columns = new string[] {
                    "Id",
                    "VersionNumber",
                    "CreatedFrom",
                    "IsOfficial",
                    "IsLocked",
                    "FilePath",
                    "FileSize",
                    "FileLastWriteTimeUtc",
                    "Name",
                    "VersionLabel",
                    "Extension",
                    "Description",
                    "CreatedByGuid",
                    "CreatedBy",
                    "CreatedUtc",
                    "ModifiedByGuid",
                    "ModifiedBy",
                    "ModifiedUtc",
                    "FlexStoreId",
                    "UpdatedUtc"};
        }

        string IMigrationMetadata.Id
        {
            get { return "202211221128225_MigrateDocumentVersionsTableToBigIntIdentity"; }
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
