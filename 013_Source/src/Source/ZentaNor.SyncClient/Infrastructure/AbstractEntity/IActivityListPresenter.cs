/*
 * Contract for bringing up the activity list window on request.
 */
namespace ZentaNor.SyncClient.Infrastructure.AbstractEntity
{
    public interface IActivityListPresenter
    {
        void ShowActivityList();
    }
}
