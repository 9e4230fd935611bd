/*
 * Refreshes [Integration].[CabinetsAclView] so its stored metadata matches the CabinetAcls Id
 * column, which is now bigint.
 */
namespace ZentaNor.LDService.Persistence.LdServiceStorageContext.Migrations
{
    using System.Data.Entity.Migrations;
    
    public partial class IntegrationCabinetAclsChangedIdTypeToLong : DbMigration
    {
        public override void Up()
        {
            Sql("sp_refreshview N'[Integration].[CabinetsAclView]'");
        }
        
        public override void Down()
        {
        }
    }
}
