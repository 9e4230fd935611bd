/*
 * Replaces RecentProfileTemplates.User with a UserId column holding the same values, and moves the
 * (user, Cabinet) index to the new column; Down performs the mirror steps.
 */
namespace ZentaNor.Client.Dal.Migrations
{
	using System.Data.Entity.Migrations;

	public sealed partial class RenameRecentProfileTemplatesColumnToUserId : DbMigration
	{
		public override void Up()
		{
			AddColumn("dbo.RecentProfileTemplates", "UserId", c => c.String(nullable: false, maxLength: 4000));
			Sql("UPDATE [RecentProfileTemplates] SET [UserId]=[User]");
			// The new index is built after the copy so it covers the real values. The old index is
			// dropped before its column because a column still in an index cannot be dropped.
			CreateIndex("dbo.RecentProfileTemplates", new[] { "UserId", "Cabinet" });
			DropIndex("dbo.RecentProfileTemplates", new[] { "User", "Cabinet" });
			DropColumn("dbo.RecentProfileTemplates", "User");
		}
		
		public override void Down()
		{
			AddColumn("dbo.RecentProfileTemplates", "User", c => c.String(nullable: false, maxLength: 4000));
			Sql("UPDATE [RecentProfileTemplates] SET [User]=[UserId]");
			CreateIndex("dbo.RecentProfileTemplates", new[] { "User", "Cabinet" });
			DropIndex("dbo.RecentProfileTemplates", new[] { "UserId", "Cabinet" });
			DropColumn("dbo.RecentProfileTemplates", "UserId");
		}
	}
}
