namespace ZentaNor.LDService.Persistence.LdServiceStorageContext.Migrations
{
    using System;
    using System.Data.Entity.Migrations;

    public sealed partial class IntegrationRefreshViewsToSupport1BillionOfDocuments : DbMigration
    {
        public override void Up()
        {
            MigrationHelper.Logger.Trace("Update integration views.");

            Sql("sp_refreshview N'[Integration].[DocumentsView]'");
            Sql("sp_refreshview N'[Integration].[DocumentsAclView]'");
            Sql("sp_refreshview N'[Integration].[CustomProfileAttributesView]'");
            Sql("sp_refreshview N'[Integration].[DocumentVersionsView]'");
            Sql("sp_refreshview N'[Integration].[DocumentAttachmentsView]'");
            Sql("sp_refreshview N'[Integration].[DocumentMiscellaneousView]'");
            Sql("sp_refreshview N'[Integration].[EmailProfileAttributesView]'");
            Sql("sp_refreshview N'[Integration].[EmailProfileAttachmentView]'");
            Sql("sp_refreshview N'[Integration].[DocumentLinksView]'");
            Sql("sp_refreshview N'[Integration].[DocumentDocumentLocationsView]'");
        }

        public override void Down()
        {
            throw new NotSupportedException("Downgrade migrations are not supported.");
        }
    }
}
