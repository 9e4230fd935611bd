namespace ZentaNor.LDService.Persistence.LdServiceStorageContext.Migrations
{
    using System;
    using System.Data.Entity.Migrations;

    public sealed partial class CreateIndexesForCustomProfileAttributesTable : DbMigration
    {
        private const string CustomProfileAttributesTableName = "[dbo].[CustomProfileAttributes]";

        public override void Up()
        {
            MigrationHelper.Logger.Trace("Add indexes for dbo.CustomProfileAttributes table.");

            CreateIndex(CustomProfileAttributesTableName, "DocumentId");
            CreateIndex(CustomProfileAttributesTableName, "ProfileAttributeDefinitionId");
        }
        
        public override void Down()
        {
            throw new NotSupportedException("Downgrade migrations are not supported.");
        }
    }
}
