namespace ZentaNor.LDService.Persistence.LdServiceStorageContext.Migrations
{
    using System.CodeDom.Compiler;
    using System.Data.Entity.Migrations;
    using System.Data.Entity.Migrations.Infrastructure;
    using System.Resources;
    
    [GeneratedCode("EntityFramework.Migrations", "6.4.4")]
    public sealed partial class PrepareDocumentIdentityMigration_RenameAndCreateTables : IMigrationMetadata
    {
        private readonly ResourceManager Resources = new ResourceManager(typeof(PrepareDocumentIdentityMigration_RenameAndCreateTables));
        
        string IMigrationMetadata.Id
        {
            get { return "202211221008588_PrepareDocumentIdentityMigration_RenameAndCreateTables"; }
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
