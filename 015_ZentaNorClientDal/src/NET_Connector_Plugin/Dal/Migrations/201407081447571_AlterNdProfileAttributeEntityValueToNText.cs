/*
 * Migration that lifts the 4000-character limit on dbo.NdProfileAttributes.Value in Up, so longer
 * attribute values fit, and restores the limit in Down.
 */
namespace ZentaNor.Client.Dal.Migrations
{
    using System;
    using System.Data.Entity.Migrations;
    
    public partial class AlterNdProfileAttributeEntityValueToNText : DbMigration
    {
        public override void Up()
        {
            AlterColumn("dbo.NdProfileAttributes", "Value", c => c.String());
        }
        
        public override void Down()
        {
            AlterColumn("dbo.NdProfileAttributes", "Value", c => c.String(maxLength: 4000));
        }
    }
}
