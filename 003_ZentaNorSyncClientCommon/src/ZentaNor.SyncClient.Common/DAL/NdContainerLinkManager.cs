/*
 * Sets the linked flag on an NdContainer, its child containers and their sync items, and returns
 * those sync items; the flags are set in memory only, with no save call here.
 */
using System.Collections.Generic;
using System.Linq;
using static ZentaNor.SyncClient.Common.DAL.DbSetExtensions.NdContainersDbSetExtensions;
using static ZentaNor.SyncClient.Common.DAL.DbSetExtensions.SyncItemsDbSetExtensions;
using ZentaNor.SyncClient.Common.DAL.Models;

namespace ZentaNor.SyncClient.Common.DAL
{
	public class NdContainerLinkManager : INdContainerLinkManager
	{
		public IEnumerable<SyncItem> ChangeLinkedStatus(NdContainer ndContainer, INdSyncStorage ndSyncStorage, bool isLinked)
		{
			ndContainer.IsLinked = isLinked;
			foreach (var childNdContainer in ndSyncStorage.NdContainers.GetAllChildNdContainers(ndContainer))
			{
				childNdContainer.IsLinked = isLinked;
			}
			// Only the first synchronized item for the envelope and user is taken; if none is
			// found, only the child items are returned.
			var syncItem = ndSyncStorage.SyncItems.GetSynchronizedItemsByEnvelopeId(ndContainer.EnvelopeId, ndContainer.UserId).FirstOrDefault();
			var modifiedItems = new List<SyncItem>(GetNdContainerChildSyncItems(ndContainer, ndSyncStorage));

			if (syncItem != null)
			{
				modifiedItems.Add(syncItem);
			}

			if (!modifiedItems.Any())
			{
				return modifiedItems;
			}

			foreach (var item in modifiedItems)
			{
				item.IsLinked = isLinked;
			}
			return modifiedItems;
		}

		private IEnumerable<SyncItem> GetNdContainerChildSyncItems(NdContainer ndContainer, INdSyncStorage ndSyncStorage)
		{
			// For this kind of repository its own path is skipped, and tracked items are gathered
			// under each child container's path instead.
			if (ndContainer.IsRepositoryWithSkippedFolder)
			{
				return ndContainer.ChildContainers.SelectMany(repoCabinet =>
					ndSyncStorage.SyncItems.GetTrackedChildItemsByPath(repoCabinet.ContainerLocalPath, repoCabinet.UserId));
			}
			return ndSyncStorage.SyncItems.GetTrackedChildItemsByPath(ndContainer.ContainerLocalPath, ndContainer.UserId);
		}
	}
}
