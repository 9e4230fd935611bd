/*
 * Returns the two data consistency actions, each exposing the same per-user Execute method.
 */
namespace ZentaNor.SyncClient.Common.Infrastructure.DataConsistency.Actions
{
	public interface IConsistencyActionFactory
	{
		IDataConsistencyAction GetPopulateMissingCreationDatesAction();
		IDataConsistencyAction GetPopulateNotSynchronizedItemsMissingEnvelopeIdsAction();
	}
}
