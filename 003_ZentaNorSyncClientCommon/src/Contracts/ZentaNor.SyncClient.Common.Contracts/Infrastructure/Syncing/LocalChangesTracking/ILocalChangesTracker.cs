/*
 * Declares detection of local changes as push action infos, over everything, one item by relative
 * path, or one folder's content; only the item form takes no cancellation token.
 */
using System.Collections.Generic;
using System.Threading;
using ZentaNor.SyncClient.Common.Infrastructure.Syncing.Push.Models;

namespace ZentaNor.SyncClient.Common.Infrastructure.Syncing.LocalChangesTracking
{
	public interface ILocalChangesTracker
	{
		IEnumerable<PushActionInfo> DetectLocalChanges(CancellationToken token);
		IEnumerable<PushActionInfo> DetectItemLocalChanges(string itemRelativePath);
		IEnumerable<PushActionInfo> DetectFolderContentChanges(string folderRelativePath, CancellationToken token);
	}
}
