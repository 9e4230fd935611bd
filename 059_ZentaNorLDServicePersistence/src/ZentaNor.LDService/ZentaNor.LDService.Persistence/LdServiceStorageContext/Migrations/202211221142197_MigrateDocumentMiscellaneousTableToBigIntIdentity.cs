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
    public sealed class MigrateDocumentMiscellaneousTableToBigIntIdentity : DbMigration, IMigrationMetadata
    {
        private readonly ResourceManager Resources = new ResourceManager(typeof(MigrateDocumentMiscellaneousTableToBigIntIdentity));
        
        public override void Up()
        {
            MigrationHelper.Logger.Trace("Copying data from DocumentMiscellaneous_origin table to DocumentMiscellaneous.");
            Sql(@"
SELECT ISNULL(CAST([Id] as bigint), -1) as Id
       ,[IsApproved]
       ,[IsArchived]
       ,[IsDeleted]
       ,[IsExternal]
       ,[IsSigned]
       ,[UpdatedUtc]
  INTO [dbo].[DocumentMiscellaneous]
  FROM [dbo].[DocumentMiscellaneous_origin]
");
        }
        
        public override void Down()
        {
            throw new NotSupportedException("Downgrade migrations are not supported.");
        }

        string IMigrationMetadata.Id
        {
            get { return "202211221142197_MigrateDocumentMiscellaneousTableToBigIntIdentity"; }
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
