/*
 * Declares one per-user operation that fills storage with missing information.
 */
namespace ZentaNor.SyncClient.Common.Infrastructure.DataConsistency
{
	public interface IConsistencyManager
	{
		void PopulateStorageWithMissingInformation(string userId);
	}
}
