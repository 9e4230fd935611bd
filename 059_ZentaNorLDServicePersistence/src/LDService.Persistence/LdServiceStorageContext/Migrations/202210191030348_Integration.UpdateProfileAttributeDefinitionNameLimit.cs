/*
 * Refreshes the view's stored metadata so [Integration].[ProfileAttributeDefinitionsView] reports
 * the widened Name column from the earlier migration.
 */
namespace ZentaNor.LDService.Persistence.LdServiceStorageContext.Migrations
{
    using System.Data.Entity.Migrations;
    
    public partial class IntegrationUpdateProfileAttributeDefinitionNameLimit : DbMigration
    {
        public override void Up()
        {
            Sql("sp_refreshview N'[Integration].[ProfileAttributeDefinitionsView]'");
        }
        
        public override void Down()
        {
        }
    }
}
