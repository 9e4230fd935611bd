namespace ZentaNor.LDService.Persistence.LdServiceStorageContext.Migrations
{
    using System;
    using System.Data.Entity.Migrations;

    public sealed partial class CreatePrimaryKeyForDocumentMiscellaneousTable : DbMigration
    {
        public override void Up()
        {
            MigrationHelper.Logger.Trace("Add primary key for dbo.DocumentMiscellaneous table.");

            AddPrimaryKey("dbo.DocumentMiscellaneous", "Id");
        }
        
        public override void Down()
        {
            throw new NotSupportedException("Downgrade migrations are not supported.");
        }
    }
}
