/*
 * Removes the 40-character limit on dbo.ProfileAttributeDefinitions.Name. Down puts the limit
 * back.
 */
namespace ZentaNor.LDService.Persistence.LdServiceStorageContext.Migrations
{
    using System.Data.Entity.Migrations;
    
    public partial class UpdateProfileAttributeDefinitionNameLimit : DbMigration
    {
        public override void Up()
        {
            AlterColumn("dbo.ProfileAttributeDefinitions", "Name", c => c.String());
        }
        
        public override void Down()
        {
            // Narrowing the column back to 40 characters can fail if any stored Name is longer
            // than 40.
            AlterColumn("dbo.ProfileAttributeDefinitions", "Name", c => c.String(maxLength: 40));
        }
    }
}
