namespace ZentaNor.LDService.Persistence.LdServiceStorageContext.Migrations
{
    using System;
    using System.Data.Entity.Migrations;

    public sealed partial class CreatePrimaryKeyForEmailProfileAttributesTable : DbMigration
    {
        public override void Up()
        {
            MigrationHelper.Logger.Trace("Add primary key for dbo.EmailProfileAttributes table.");

            AddPrimaryKey("dbo.EmailProfileAttributes", "Id");
        }
        
        public override void Down()
        {
            throw new NotSupportedException("Downgrade migrations are not supported.");
        }
    }
}
