/*
 * Makes the attachments view report the widened table column types by refreshing the column
 * metadata the view has stored.
 */
namespace ZentaNor.LDService.Persistence.LdServiceStorageContext.Migrations
{
    using System.Data.Entity.Migrations;
    
    public partial class ChangeDescriptionAndNameColumnsTypeInDocumentAttachmentsViewToNvarcharMax : DbMigration
    {
        public override void Up()
        {
            Sql("EXEC sp_refreshview N'[Integration].[DocumentAttachmentsView]'");
        }
        
        /// <summary>
        /// Rollback does not refresh the view.
        /// </summary>
        public override void Down()
        {
        }
    }
}
