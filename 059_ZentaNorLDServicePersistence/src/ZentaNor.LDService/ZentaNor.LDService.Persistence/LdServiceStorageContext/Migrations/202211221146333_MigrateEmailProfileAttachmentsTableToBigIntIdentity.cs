namespace ZentaNor.LDService.Persistence.LdServiceStorageContext.Migrations
{
    using System.CodeDom.Compiler;
    using System.Data.Entity.Infrastructure.Annotations;
    using System.Data.Entity.Migrations;
    using System.Data.Entity.Migrations.Infrastructure;
    using System.Data.Entity.Migrations.Builders;
    using System.Resources;
    
    [GeneratedCode("EntityFramework.Migrations", "6.4.4")]
    public sealed class MigrateEmailProfileAttachmentsTableToBigIntIdentity : DbInsertIntoSelectFromDataMigration, IMigrationMetadata
    {
        private readonly ResourceManager Resources = new ResourceManager(typeof(MigrateEmailProfileAttachmentsTableToBigIntIdentity));
        
        public MigrateEmailProfileAttachmentsTableToBigIntIdentity() : base("EmailProfileAttachments", null, false, "Id")
        {
            Columns = new string[] {
                    "EmailProfileAttributeId",
                    "Name",
                    "UpdatedUtc"};
        }

        string IMigrationMetadata.Id
        {
            get { return "202211221146333_MigrateEmailProfileAttachmentsTableToBigIntIdentity"; }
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
