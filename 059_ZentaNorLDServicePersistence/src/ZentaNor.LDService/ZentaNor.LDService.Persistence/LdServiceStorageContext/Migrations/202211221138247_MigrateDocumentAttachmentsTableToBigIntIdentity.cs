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
    public sealed class MigrateDocumentAttachmentsTableToBigIntIdentity : DbMigration, IMigrationMetadata
    {
        private readonly ResourceManager Resources = new ResourceManager(typeof(MigrateDocumentAttachmentsTableToBigIntIdentity));
        
        public override void Up()
        {
            MigrationHelper.Logger.Trace("Copying data from DocumentAttachments_origin table to DocumentAttachments.");
            Sql(@"
SELECT ISNULL(CAST([Id] as bigint), -1) as Id
       ,ISNULL(CAST([AttachmentType] as nvarchar(446)), N'') as AttachmentType
       ,[AttachmentId]
       ,[Extension]
       ,[Description]
       ,[Name]
       ,[FilePath]
       ,[FileSize]
       ,[FileLastWriteTimeUtc]
       ,[UpdatedUtc]
  INTO [dbo].[DocumentAttachments]
  FROM [dbo].[DocumentAttachments_origin]
");
        }
        
        public override void Down()
        {
            throw new NotSupportedException("Downgrade migrations are not supported.");
        }

        string IMigrationMetadata.Id
        {
            get { return "202211221138247_MigrateDocumentAttachmentsTableToBigIntIdentity"; }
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
