/*
 * Declares one per-user operation that ensures alternate data streams are persisted.
 */
namespace ZentaNor.SyncClient.Common.Infrastructure.DataConsistency
{
	public interface IAlternateDataStreamConsistencyManager
	{
		void EnsureAlternateStreamsArePersisted(string userId);
	}
}
