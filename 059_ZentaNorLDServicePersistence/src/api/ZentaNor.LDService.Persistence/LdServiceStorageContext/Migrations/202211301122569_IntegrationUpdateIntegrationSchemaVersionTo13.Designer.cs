namespace ZentaNor.LDService.Persistence.LdServiceStorageContext.Migrations
{
    using System;
    using System.Data.Entity.Migrations;

    public sealed partial class IntegrationUpdateIntegrationSchemaVersionTo13 : DbMigration
    {
        private const string IntegrationSchemaVersion = "1.3.0";

        public override void Up()
        {
            MigrationHelper.Logger.Trace("Update integration schema version.");

            Sql($"UPDATE [Integration].[Schema] SET [Version] = '{IntegrationSchemaVersion}';");
        }

        public override void Down()
        {
            throw new NotSupportedException("Downgrade migrations are not supported.");
        }
    }
}
