/*
 * Creates a unique index on DocumentEchoInfoes over Id, Version and UserId, whose fixed name lets
 * Down drop it; creation fails if any two rows share all three values.
 */
namespace ZentaNor.Client.Dal.Migrations
{
	using System.Data.Entity.Migrations;

	public sealed partial class AddUniqueIdVersionUserIndex : DbMigration
	{
		private readonly string[] UNIQUE_INDEX_COLUMNS = new[]
		{
			"Id",
			"Version",
			"UserId"
		};

		public override void Up()
		{
			CreateIndex("dbo.DocumentEchoInfoes", UNIQUE_INDEX_COLUMNS, true, "UX_DocumentEchoInfoes_IdVersionUserId");
		}

		public override void Down()
		{
			DropIndex("dbo.DocumentEchoInfoes", "UX_DocumentEchoInfoes_IdVersionUserId");
		}
	}
}
