namespace ZentaNor.LDService.Persistence.LdServiceStorageContext.Migrations
{
    using System;
    using System.Data.Entity.Migrations;

    public sealed partial class CreateIndexesForOtherTables : DbMigration
    {
        public override void Up()
        {
            MigrationHelper.Logger.Trace("Add indexes for dbo.DocumentAcls, dbo.EmailProfileAttachments, dbo.DocumentLinks table.");

            CreateIndex("[dbo].[DocumentAcls]", "DocumentId");
            CreateIndex("[dbo].[EmailProfileAttachments]", "EmailProfileAttributeId");
            CreateIndex("[dbo].[DocumentLinks]", "DocumentId");
        }
        
        public override void Down()
        {
            throw new NotSupportedException("Downgrade migrations are not supported.");
        }
    }
}
