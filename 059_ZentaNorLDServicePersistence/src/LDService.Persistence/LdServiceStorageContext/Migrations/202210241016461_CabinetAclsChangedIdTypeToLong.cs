/*
 * Widens dbo.CabinetAcls.Id to a bigint identity and Down returns it to int. Each direction drops
 * and re-adds the primary key around the column change.
 */
namespace ZentaNor.LDService.Persistence.LdServiceStorageContext.Migrations
{
    using System.Data.Entity.Migrations;
    
    public partial class CabinetAclsChangedIdTypeToLong : DbMigration
    {
        public override void Up()
        {
            DropPrimaryKey("dbo.CabinetAcls");
            AlterColumn("dbo.CabinetAcls", "Id", c => c.Long(nullable: false, identity: true));
            AddPrimaryKey("dbo.CabinetAcls", "Id");
        }
        
        public override void Down()
        {
            DropPrimaryKey("dbo.CabinetAcls");
            // Narrowing fails once any Id is above the int range.
            AlterColumn("dbo.CabinetAcls", "Id", c => c.Int(nullable: false, identity: true));
            AddPrimaryKey("dbo.CabinetAcls", "Id");
        }
    }
}
