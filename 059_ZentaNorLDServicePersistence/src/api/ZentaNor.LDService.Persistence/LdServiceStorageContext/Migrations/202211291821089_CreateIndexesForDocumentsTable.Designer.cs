namespace ZentaNor.LDService.Persistence.LdServiceStorageContext.Migrations
{
    using System;
    using System.Data.Entity.Migrations;

    public sealed partial class CreateIndexesForDocumentsTable : DbMigration
    {
        private const string DocumentsTableName = "[dbo].[Documents]";

        public override void Up()
        {
            MigrationHelper.Logger.Trace("Add indexes for dbo.Documents table.");

            CreateIndex(DocumentsTableName, new[] { "DocumentId", "CabinetId" }, true, name: "IU_DocumentIdCabinetId");
            CreateIndex(DocumentsTableName, "CabinetId");
            CreateIndex(DocumentsTableName, "UpdatedUtc");
        }

        public override void Down()
        {
            throw new NotSupportedException("Downgrade migrations are not supported.");
        }
    }
}
