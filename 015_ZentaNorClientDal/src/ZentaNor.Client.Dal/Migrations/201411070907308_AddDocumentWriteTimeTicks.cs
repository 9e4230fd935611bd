/*
 * Adds a required WriteTimeTicks long to DocumentEchoInfoes and fills it in for existing rows, and
 * Down drops the column.
 */
namespace ZentaNor.Client.Dal.Migrations
{
    using System;
    using System.Data.Entity.Migrations;
    
    public partial class AddDocumentWriteTimeTicks : DbMigration
    {
        public override void Up()
        {
            // Existing rows are then set to DateTimeOffset.MinValue.UtcTicks, which is lower than
            // the ticks of any real write time.
            AddColumn("dbo.DocumentEchoInfoes", "WriteTimeTicks", c => c.Long(nullable: false));

            // old echoed documents will be written again
            Sql(string.Format("UPDATE DocumentEchoInfoes SET WriteTimeTicks = {0}", DateTimeOffset.MinValue.UtcTicks));
        }
        
        public override void Down()
        {
            DropColumn("dbo.DocumentEchoInfoes", "WriteTimeTicks");
        }
    }
}
