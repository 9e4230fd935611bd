/*
 * Deletes every DocumentEchoInfoes row whose UserId is NULL, after passing each such row's file to
 * MigrationHelper.MoveFileToBackupFolder, and then makes UserId non-nullable.
 */
using System;
using System.Linq;
using System.Data.Entity.Migrations;

namespace ZentaNor.Client.Dal.Migrations
{
	public sealed partial class RemoveEmptyUserIdDocumentEchoInfoEntities : DbMigration
	{
		public override void Up()
		{
			Type type = GetType(); // static method GetType() will refer to migrations Assembly but we need the one that invokes the migration (executing assembly)

			var entries1 = EchoingStorage
				.ExecuteReader("SELECT [LocalFileName], [Id], [Version] FROM [DocumentEchoInfoes] WHERE [UserId] IS NULL")
				.Select(reader => new
				{
					LocalFileName = reader.GetString(0),
					Id = reader.GetString(1),
					Version = reader.GetInt32(2)
				});

			foreach (var entry in entries1)
			{
				MigrationHelper.TraceInformation(type, "Found UserId=NULL entry: Id='{0}' Version={1} Path='{2}'", entry.Id, entry.Version, entry.LocalFileName);
				// The backup move runs immediately, before the row's DELETE is queued. It passes
				// null as the user because the row has no owner.
				MigrationHelper.MoveFileToBackupFolder(type, null, entry.Id, entry.Version, entry.LocalFileName);

				string deleteSql = string.Format(
					"DELETE FROM [DocumentEchoInfoes] WHERE [LocalFileName]='{0}'",
					MigrationHelper.SqlEscape(entry.LocalFileName));
				MigrationHelper.TraceInformation(type, "Executing Query: {0}", deleteSql);
				Sql(deleteSql);
			}

			// This is queued after the DELETEs, so no NULL values remain to block the NOT NULL
			// change when it runs.
			AlterColumn("dbo.DocumentEchoInfoes", "UserId", c => c.String(nullable: false, maxLength: 4000));
		}
		
		/// <summary>
		/// Down is empty, so the deleted rows and the NOT NULL constraint stay in place after a
		/// downgrade.
		/// </summary>
		public override void Down()
		{
		}
	}
}
