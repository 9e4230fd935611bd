/*
 * Refreshes [Integration].[RepositoryGroupMembersView] so the view's stored column metadata picks
 * up Id as bigint after the type change.
 */
namespace ZentaNor.LDService.Persistence.LdServiceStorageContext.Migrations
{
    using System.Data.Entity.Migrations;
    
    public partial class IntegrationRepositoryGroupMembersChangeIdTypeToLong : DbMigration
    {
        public override void Up()
        {
            Sql("sp_refreshview N'[Integration].[RepositoryGroupMembersView]'");
        }
        
        public override void Down()
        {
        }
    }
}
