/*
 * Declares one consistency step that runs for a given user identifier.
 */
namespace ZentaNor.SyncClient.Common.Infrastructure.DataConsistency.Actions
{
	public interface IDataConsistencyAction
	{
		void Execute(string userId);
	}
}
