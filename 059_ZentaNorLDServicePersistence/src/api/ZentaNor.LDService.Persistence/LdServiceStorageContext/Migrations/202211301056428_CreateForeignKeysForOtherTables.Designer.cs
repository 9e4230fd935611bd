namespace ZentaNor.LDService.Persistence.LdServiceStorageContext.Migrations
{
    using System;
    using System.Data.Entity.Migrations;

    public sealed partial class CreateForeignKeysForOtherTables : DbMigration
    {
        private const string CustomProfileAttributesTableName = "dbo.CustomProfileAttributes";

        public override void Up()
        {
            MigrationHelper.Logger.Trace("Add foreign keys.");

            AddForeignKey("dbo.Documents", "CabinetId", "dbo.Cabinets", "Id", true);
            
            AddForeignKey(CustomProfileAttributesTableName, "DocumentId", "dbo.Documents", "Id", true);
            AddForeignKey(CustomProfileAttributesTableName, "ProfileAttributeDefinitionId", "dbo.ProfileAttributeDefinitions", "Id", true);
            
            AddForeignKey("dbo.DocumentAcls", "DocumentId", "dbo.Documents", "Id", true);
            AddForeignKey("dbo.EmailProfileAttachments", "EmailProfileAttributeId", "dbo.EmailProfileAttributes", "Id", true);

            AddForeignKey("dbo.DocumentVersions", "Id", "dbo.Documents", "Id", true);
            AddForeignKey("dbo.DocumentMiscellaneous", "Id", "dbo.Documents", "Id", true);
            AddForeignKey("dbo.EmailProfileAttributes", "Id", "dbo.Documents", "Id", true);
            AddForeignKey("dbo.DocumentAttachments", "Id", "dbo.Documents", "Id", true);
            AddForeignKey("dbo.DocumentLinks", "DocumentId", "dbo.Documents", "Id", true);
        }
        
        public override void Down()
        {
            throw new NotSupportedException("Downgrade migrations are not supported.");
        }
    }
}
