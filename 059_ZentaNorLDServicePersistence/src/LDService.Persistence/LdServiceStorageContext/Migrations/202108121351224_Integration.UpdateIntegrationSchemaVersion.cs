/*
 * Writes the version string into the [Integration].[Schema] table. The UPDATE has no WHERE clause,
 * so it sets every row.
 */
namespace ZentaNor.LDService.Persistence.LdServiceStorageContext.Migrations
{
    using System.Data.Entity.Migrations;

    public partial class IntegrationUpdateIntegrationSchemaVersion : DbMigration
    {
        /// <summary>
        /// This value goes straight into the SQL text, so it must not contain single quotes.
        /// </summary>
        const string IntegrationSchemaVersion = "1.2.0";

        public override void Up()
        {
            Sql($"UPDATE [Integration].[Schema] SET [Version] = '{IntegrationSchemaVersion}';");
        }
        
        public override void Down()
        {
        }
    }
}
