/*
 * Migration whose Up and Down are both empty, so applying or reverting it changes no schema.
 */
namespace ZentaNor.Client.Dal.Migrations
{
    using System.Data.Entity.Migrations;
    
    public partial class CreatedUserInfoEntity : DbMigration
    {
        public override void Up()
        {
        }
        
        public override void Down()
        {
        }
    }
}
