/*
 * Stores Splunk logs for a user in two sets, regular and failed. Each read method is declared to
 * also delete what it returns from the database.
 */
using System.Collections.Generic;

using ZentaNor.Client.Common.Contracts.Models;

namespace ZentaNor.Client.Common.Contracts.Interfaces
{
	public interface ISplunkDataAdapter
	{
		IEnumerable<SplunkLog> ReadAllSplunkLogsAndDeleteFromDatabase(string userId);
		IEnumerable<SplunkLog> ReadAllFailedSplunkLogsAndDeleteFromDatabase(string userId);
		void AddSplunkLog(string serializedLog, string userId);
		void AddFailedSplunkLog(SplunkLog splunkLog);
	}
}
