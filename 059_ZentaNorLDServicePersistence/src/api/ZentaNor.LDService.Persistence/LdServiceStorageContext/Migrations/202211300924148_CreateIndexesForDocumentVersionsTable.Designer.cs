namespace ZentaNor.LDService.Persistence.LdServiceStorageContext.Migrations
{
    using System;
    using System.Data.Entity.Migrations;

    public sealed partial class CreateIndexesForDocumentVersionsTable : DbMigration
    {
        public override void Up()
        {
            MigrationHelper.Logger.Trace("Add indexes for dbo.DocumentVersions table.");

            Sql(
                @"CREATE NONCLUSTERED INDEX [IX_Id]
                  ON [dbo].[DocumentVersions] ([Id] ASC)
                  INCLUDE ([FileSize])");

            Sql(
                @"CREATE UNIQUE NONCLUSTERED INDEX [IX_FilePath]
                  ON [dbo].[DocumentVersions] ([FilePath])
                  WHERE [FilePath] IS NOT NULL");
        }

        public override void Down()
        {
            throw new NotSupportedException("Downgrade migrations are not supported.");
        }
    }
}
