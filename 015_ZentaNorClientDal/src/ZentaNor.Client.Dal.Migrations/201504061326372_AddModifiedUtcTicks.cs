/*
 * Replaces the DateTime Modified column of DocumentEchoInfoes with a non-null ModifiedUtcTicks
 * count, converting each existing row's value between adding the new column and dropping the old
 * one.
 */
namespace ZentaNor.Client.Dal.Migrations
{
    using System;
    using System.Data.Entity.Migrations;
    using System.Linq;

    public partial class AddModifiedUtcTicks : DbMigration
    {
        public override void Up()
        {
            AddColumn("dbo.DocumentEchoInfoes", "ModifiedUtcTicks", c => c.Long(nullable: false));

            // A value whose Kind is Local or Unspecified is shifted by ToUniversalTime, so at
            // UTC+2 a stored 12:00 becomes 10:00 UTC before Ticks is taken; rows are matched by
            // escaped LocalFileName.
            foreach (var pair in EchoingStorage.ExecuteReader("SELECT [LocalFileName], [Modified] FROM [DocumentEchoInfoes]").Select(reader => new { LocalFileName = reader.GetString(0), Modified = reader.GetDateTime(1) }).ToList())
                Sql($"UPDATE [DocumentEchoInfoes] SET [ModifiedUtcTicks]={pair.Modified.ToUniversalTime().Ticks} WHERE [LocalFileName]='{MigrationHelper.SqlEscape(pair.LocalFileName)}'");

            DropColumn("dbo.DocumentEchoInfoes", "Modified");
        }
        
        public override void Down()
        {
            AddColumn("dbo.DocumentEchoInfoes", "Modified", c => c.DateTime(nullable: false));
            DropColumn("dbo.DocumentEchoInfoes", "ModifiedUtcTicks");
        }
    }
}
