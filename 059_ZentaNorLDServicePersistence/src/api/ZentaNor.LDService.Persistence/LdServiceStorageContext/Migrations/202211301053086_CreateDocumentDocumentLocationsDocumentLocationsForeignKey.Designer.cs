namespace ZentaNor.LDService.Persistence.LdServiceStorageContext.Migrations
{
    using System;
    using System.Data.Entity.Migrations;

    public sealed partial class CreateDocumentDocumentLocationsDocumentLocationsForeignKey : DbMigration
    {
        public override void Up()
        {
            MigrationHelper.Logger.Trace("Add foreign key from DocumentDocumentLocations to DocumentLocations table.");

            AddForeignKey("dbo.DocumentDocumentLocations", "DocumentLocation_EnvelopeId", "dbo.DocumentLocations", "EnvelopeId",
                cascadeDelete: false);
        }
        
        public override void Down()
        {
            throw new NotSupportedException("Downgrade migrations are not supported.");
        }
    }
}
