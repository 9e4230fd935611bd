/*
 * Refreshes the three Integration views so they expose the widened Extension columns; its Id sorts
 * after those column migrations, so EF runs it after them.
 */
namespace ZentaNor.LDService.Persistence.LdServiceStorageContext.Migrations
{
    using System.Data.Entity.Migrations;

    public partial class IntegrationUpdateExtensionFieldsLimit : DbMigration
    {
        public override void Up()
        {
            Sql("sp_refreshview N'[Integration].[DocumentsView]'");
            Sql("sp_refreshview N'[Integration].[DocumentVersionsView]'");
            Sql("sp_refreshview N'[Integration].[DocumentAttachmentsView]'");
        }

        public override void Down()
        {
        }
    }
}
