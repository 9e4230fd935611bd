namespace ZentaNor.LDService.Persistence.LdServiceStorageContext.Migrations
{
    using System;
    using System.Data.Entity.Migrations;

    public sealed partial class CreateIndexesForDocumentAttachmentsTable : DbMigration
    {
        public override void Up()
        {
            MigrationHelper.Logger.Trace("Add indexes for dbo.DocumentAttachments table.");

            Sql(
                @"CREATE NONCLUSTERED INDEX [IX_Id]
                  ON [dbo].[DocumentAttachments] ([Id] ASC)
                  INCLUDE ([FileSize])");

            Sql(
                @"CREATE UNIQUE NONCLUSTERED INDEX [IX_FilePath]
                  ON [dbo].[DocumentAttachments] ([FilePath])
                  WHERE [FilePath] IS NOT NULL");
        }

        public override void Down()
        {
            throw new NotSupportedException("Downgrade migrations are not supported.");
        }
    }
}
