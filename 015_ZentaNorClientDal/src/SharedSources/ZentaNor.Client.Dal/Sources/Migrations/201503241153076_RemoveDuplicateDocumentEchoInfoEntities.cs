/*
 * Collapses DocumentEchoInfoes rows that share UserId, Id and Version down to one winner per
 * group. For each duplicate group, every row is read along with the current on-disk write time of
 * its file. A winner is picked by state and timestamps. Every other row is deleted, and a losing
 * file whose disk time matches neither recorded tick value is first moved to backup.
 */
using System;
using System.IO;
using System.Data.Entity.Migrations;
using System.Linq;
using ZentaNor.Client.Dal.Models;

namespace ZentaNor.Client.Dal.Migrations
{
	public sealed partial class RemoveDuplicateDocumentEchoInfoEntities : DbMigration
	{
		/// <summary>
		/// These states rank first when the winner is chosen, ahead of any timestamp ordering.
		/// </summary>
		private readonly EchoingFileStateEntity[] uploadingStates = new[]
		{
			EchoingFileStateEntity.Create,
			EchoingFileStateEntity.Update
		};

		public override void Up()
		{
			Type type = GetType(); // static method GetType() will refer to migrations Assembly but we need the one that invokes the migration (executing assembly)
			// HAVING COUNT(*) > 1 returns only the triples that occur in more than one row. ToList
			// materialises them before the per-group queries run.
			var entries1 = EchoingStorage
				.ExecuteReader("SELECT [UserId], [Id], [Version] FROM [DocumentEchoInfoes] GROUP BY [UserId], [Id], [Version] HAVING COUNT(*) > 1")
				.Select(reader => new
				{
					UserId = reader.GetString(0),
					Id = reader.GetString(1),
					Version = reader.GetInt32(2)
				})
				.ToList();

			foreach (var entry1 in entries1)
			{
				MigrationHelper.TraceInformation(type, "Found duplicate entries for: UserId='{0}' Id='{1}' Version={2}", entry1.UserId, entry1.Id, entry1.Version);

				var entries2 = EchoingStorage
					.ExecuteReader(
						"SELECT [LocalFileName], [Modified], [StateValue], [WriteTimeTicks], [BackupWriteTicks] " +
						"FROM [DocumentEchoInfoes] " +
						"WHERE [UserId]='{0}' AND [Id]='{1}' AND [Version]={2}",
						MigrationHelper.SqlEscape(entry1.UserId),
						MigrationHelper.SqlEscape(entry1.Id),
						entry1.Version)
					.Select(reader => new
					{
						LocalFileName = reader.GetString(0),
						Modified = reader.GetDateTime(1),
						State = (EchoingFileStateEntity)reader.GetInt32(2),
						WriteTimeTicks = reader.GetInt64(3),
						BackupWriteTicks = reader.GetInt64(4),
						LocalWriteTimeTicks = GetLastWriteTimeTicksUtc(reader.GetString(0)) // we need to calculate this on the client to stay as close to DateTime.UtcNow as possible
					})
					.ToList();
				// Only rows with a file on disk and not Downloading are ranked, newest Modified
				// first, then WriteTimeTicks, then disk ticks. For example, with equal Modified
				// values, a row with WriteTimeTicks 200 ranks above one with 100.
				var orderedEntries2 = entries2
					.Where(entry => entry.LocalWriteTimeTicks > 0 && entry.State != EchoingFileStateEntity.Downloading)
					.OrderByDescending(entry => entry.Modified)
					.ThenByDescending(entry => entry.WriteTimeTicks)
					.ThenByDescending(entry => entry.LocalWriteTimeTicks)
					.ToList();

				var winnerEntry = orderedEntries2.FirstOrDefault(entry => uploadingStates.Contains(entry.State)) // first try to get an entry that is either Uploading or Updating
					?? orderedEntries2.FirstOrDefault() // then go for the one with the latest dates
					?? entries2.First(); // and if none of the entries has a physical file on disk, use just the first one

				foreach (var entry2 in entries2)
				{
					MigrationHelper.TraceInformation(
						type,
						"Duplicate entry for{10}: UserId='{1}' Id='{2}' Version={3}{0}\tModified='{4}' WriteTimeTicks='{5}' BackupWriteTicks='{6}' State='{7}' LocalWriteTimeTicks='{8}' LocalFileName='{9}'",
						Environment.NewLine,
						entry1.UserId,
						entry1.Id,
						entry1.Version,
						entry2.Modified,
						entry2.WriteTimeTicks,
						entry2.BackupWriteTicks,
						entry2.State,
						entry2.LocalWriteTimeTicks,
						entry2.LocalFileName,
						entry2.LocalFileName == winnerEntry.LocalFileName ? " [Winner]" : string.Empty);

					// Losers are matched by LocalFileName, so any row sharing the winner's file
					// name is kept.
					if (entry2.LocalFileName != winnerEntry.LocalFileName)
					{
						// A disk time equal to either recorded tick value counts as unchanged, and
						// only then is the move skipped. A missing file reads as 0, so it also
						// takes the move branch unless a recorded tick is 0.
						if (entry2.LocalWriteTimeTicks != entry2.WriteTimeTicks && entry2.LocalWriteTimeTicks != entry2.BackupWriteTicks)
						{
							MigrationHelper.MoveFileToBackupFolder(type, entry1.UserId, entry1.Id, entry1.Version, entry2.LocalFileName);
						}

						// The row is deleted by file name, whether or not its file was moved.
						string deleteSql = string.Format(
							"DELETE FROM [DocumentEchoInfoes] WHERE [LocalFileName]='{0}'",
							MigrationHelper.SqlEscape(entry2.LocalFileName));
						MigrationHelper.TraceInformation(type, "Executing Query: {0}", deleteSql);
						Sql(deleteSql);
					}
				}
			}
		}

		/// <summary>
		/// Down is empty; removed duplicates are not restored.
		/// </summary>
		public override void Down()
		{
		}

		/// <summary>
		/// Any exception from the file checks is swallowed and reported as 0, the same value used
		/// for a missing file.
		/// </summary>
		private long GetLastWriteTimeTicksUtc(string localFileName)
		{
			try
			{
				return File.Exists(localFileName) ? File.GetLastWriteTimeUtc(localFileName).Ticks : 0;
			}
			catch
			{
				return 0;
			}
		}
	}
}
