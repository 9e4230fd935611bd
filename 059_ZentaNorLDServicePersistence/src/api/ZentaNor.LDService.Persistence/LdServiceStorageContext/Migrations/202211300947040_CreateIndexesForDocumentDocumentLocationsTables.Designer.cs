namespace ZentaNor.LDService.Persistence.LdServiceStorageContext.Migrations
{
    using System;
    using System.Data.Entity.Migrations;

    public sealed partial class CreateIndexesForDocumentDocumentLocationsTables : DbMigration
    {
        public override void Up()
        {
            MigrationHelper.Logger.Trace("Add indexes for dbo.DocumentDocumentLocations table.");

            CreateIndex("[dbo].[DocumentDocumentLocations]", "DocumentLocation_EnvelopeId");
        }
        
        public override void Down()
        {
            throw new NotSupportedException("Downgrade migrations are not supported.");
        }
    }
}
