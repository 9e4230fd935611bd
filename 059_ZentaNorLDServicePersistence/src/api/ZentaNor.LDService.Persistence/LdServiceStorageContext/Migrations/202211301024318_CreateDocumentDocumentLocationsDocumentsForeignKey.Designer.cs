namespace ZentaNor.LDService.Persistence.LdServiceStorageContext.Migrations
{
    using System;
    using System.Data.Entity.Migrations;

    public sealed partial class CreateDocumentDocumentLocationsDocumentsForeignKey : DbMigration
    {
        public override void Up()
        {
            MigrationHelper.Logger.Trace("Add foreign key from DocumentDocumentLocations to Documents table.");

            AddForeignKey("dbo.DocumentDocumentLocations", "Document_Id", "dbo.Documents", "Id", true);
        }
        
        public override void Down()
        {
            throw new NotSupportedException("Downgrade migrations are not supported.");
        }
    }
}
