using ZentaNor.SyncClient.Common.DAL;
using ZentaNor.SyncClient.Common.Infrastructure.Syncing.Push.Models;
using ZentaNor.SyncClient.Common.Infrastructure.Syncing.Push.PushActionStrategies;

namespace ZentaNor.SyncClient.Common.Infrastructure.Syncing.Push.PushActions
{
    ///<summary>
    /// Simply wrapper for completed PushAction and PushActionLog.
    /// Used by scanning processes. 
    ///</summary>
    public class ApprovedPushAction : PushActionWrapperBase
    {
    }
}
