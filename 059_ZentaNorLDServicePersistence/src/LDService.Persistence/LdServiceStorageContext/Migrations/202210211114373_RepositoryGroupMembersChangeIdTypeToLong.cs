/*
 * Widens dbo.RepositoryGroupMembers.Id from an int identity to a bigint identity. Down narrows it
 * back.
 */
namespace ZentaNor.LDService.Persistence.LdServiceStorageContext.Migrations
{
    using System.Data.Entity.Migrations;
    
    public partial class RepositoryGroupMembersChangeIdTypeToLong : DbMigration
    {
        public override void Up()
        {
            // The primary key constraint has to be dropped before the key column's type can
            // change, and it is added again afterwards.
            DropPrimaryKey("dbo.RepositoryGroupMembers");
            AlterColumn("dbo.RepositoryGroupMembers", "Id", c => c.Long(nullable: false, identity: true));
            AddPrimaryKey("dbo.RepositoryGroupMembers", "Id");
        }
        
        public override void Down()
        {
            DropPrimaryKey("dbo.RepositoryGroupMembers");
            // This fails if any Id is above the int maximum, for example 2147483648.
            AlterColumn("dbo.RepositoryGroupMembers", "Id", c => c.Int(nullable: false, identity: true));
            AddPrimaryKey("dbo.RepositoryGroupMembers", "Id");
        }
    }
}
