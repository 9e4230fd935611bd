namespace ZentaNor.LDService.Persistence.LdServiceStorageContext.Migrations
{
    using System.CodeDom.Compiler;
    using System.Data.Entity.Infrastructure.Annotations;
    using System.Data.Entity.Migrations;
    using System.Data.Entity.Migrations.Infrastructure;
    using System.Data.Entity.Migrations.Builders;
    using System.Resources;
    
    [GeneratedCode("EntityFramework.Migrations", "6.4.4")]
    public sealed class MigrateDocumentsTableToBigIntIdentity : DbInsertIntoSelectFromDataMigration, IMigrationMetadata
    {
        private readonly ResourceManager Resources = new ResourceManager(typeof(MigrateDocumentsTableToBigIntIdentity));
        
        public MigrateDocumentsTableToBigIntIdentity() : base("Documents", null, true, "Id")
        {
            Columns = new string[] {
                    "Id",
                    "DocumentId",
                    "CabinetId",
                    "EnvelopeId",
                    "SyncMod",
                    "ModificationNumber",
                    "Name",
                    "VersionsCount",
                    "OfficialVersion",
                    "Size",
                    "Extension",
                    "CreatedByGuid",
                    "CreatedBy",
                    "CreatedUtc",
                    "ModifiedByGuid",
                    "ModifiedBy",
                    "ModifiedUtc",
                    "UpdatedUtc"};
        }

        string IMigrationMetadata.Id
        {
            get { return "202211221032226_MigrateDocumentsTableToBigIntIdentity"; }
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
