/*
 * Adds a non-nullable long BackupWriteTicks column to DocumentEchoInfoes on upgrade, and drops it
 * again on downgrade.
 */
namespace ZentaNor.Client.Dal.Migrations
{
	using System.Data.Entity.Migrations;
	
	public sealed partial class AddBackupWriteTicks : DbMigration
	{
		public override void Up()
		{
			AddColumn("dbo.DocumentEchoInfoes", "BackupWriteTicks", c => c.Long(nullable: false));
		}
		
		public override void Down()
		{
			DropColumn("dbo.DocumentEchoInfoes", "BackupWriteTicks");
		}
	}
}
