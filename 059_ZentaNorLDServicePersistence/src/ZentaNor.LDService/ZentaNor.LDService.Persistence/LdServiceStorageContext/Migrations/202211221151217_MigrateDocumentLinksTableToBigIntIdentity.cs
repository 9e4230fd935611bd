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
    public sealed class MigrateDocumentLinksTableToBigIntIdentity : DbMigration, IMigrationMetadata
    {
        private readonly ResourceManager Resources = new ResourceManager(typeof(MigrateDocumentLinksTableToBigIntIdentity));
        
        public override void Up()
        {
            MigrationHelper.Logger.Trace("Copying data from DocumentLinks_origin table to DocumentLinks.");
            Sql(@"
SELECT IDENTITY(BIGINT,1,1) AS Id
       ,ISNULL(CAST([DocumentId] as bigint), -1) as DocumentId
       ,[LinkedDocumentId]
       ,[UpdatedUtc]
  INTO [dbo].[DocumentLinks]
  FROM [dbo].[DocumentLinks_origin]
");
        }
        
        public override void Down()
        {
            throw new NotSupportedException("Downgrade migrations are not supported.");
        }

        string IMigrationMetadata.Id
        {
            get { return "202211221151217_MigrateDocumentLinksTableToBigIntIdentity"; }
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
