/*
 * Keeps an in-memory set of containers whose sync changes should be checked, keyed by envelope id.
 * RepopulateContainersToSynchronize opens a storage scope and runs the user's
 * synchronized-container query through the synchronization factory. It passes the resulting items
 * to AddContainersToSynchronize, which skips workspace containers and keeps the first entry for
 * each envelope id. Removal by sync item or by existing entry goes through the same key, and
 * callers read the current entries through GetContainersToSynchronize.
 */
using ZentaNor.SyncClient.Common.DAL;
using ZentaNor.SyncClient.Common.DAL.Models;
using ZentaNor.SyncClient.Common.Helpers;
using ZentaNor.SyncClient.Common.Infrastructure.AbstractEntity;
using ZentaNor.SyncClient.Common.Infrastructure.Models;
using ZentaNor.SyncClient.Common.Infrastructure.NDSyncStorageSynchronizer.Interfaces;
using ZentaNor.SyncClient.Common.Infrastructure.NDSyncStorageSynchronizer.Model;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Data.Entity;
using System.Data.Entity.Core.Objects;
using System.Linq;
using ZentaNor.SyncClient.Common.DAL.DbSetExtensions;

namespace ZentaNor.SyncClient.Common.Infrastructure.ConcreteEntity
{
	public class ContainersToSynchronizeManager : IContainersToSynchronizeManager
	{
		private readonly IEnvelopeIdToNdSyncContainerTypeConverter envelopeIdToNdSyncContainerTypeConverter;
		private readonly INdSyncStorageProvider ndSyncStorageProvider;
		private readonly ISynchronizationFactory<List<SyncItem>> synchronizationFactory;
		/// <summary>
		/// Keyed by EnvelopeId; a ConcurrentDictionary lets adds, removes and reads run without
		/// extra locking.
		/// </summary>
		private readonly ConcurrentDictionary<string, ContainerToSynchronize> containersToCheckSyncChangesFor;

		public ContainersToSynchronizeManager(IEnvelopeIdToNdSyncContainerTypeConverter envelopeIdToNdSyncContainerTypeConverter, INdSyncStorageProvider ndSyncStorageProvider, ISynchronizationFactory<List<SyncItem>> synchronizationFactory)
		{
			this.envelopeIdToNdSyncContainerTypeConverter = envelopeIdToNdSyncContainerTypeConverter;
			this.ndSyncStorageProvider = ndSyncStorageProvider;
			this.synchronizationFactory = synchronizationFactory;
			containersToCheckSyncChangesFor = new ConcurrentDictionary<string, ContainerToSynchronize>();
		}

		public bool HasContainersToSynchronize => containersToCheckSyncChangesFor.Any();

		/// <summary>
		/// Existing entries are not cleared first, so a container already present keeps its old
		/// entry; call RemoveAllContainers beforehand for a full refresh.
		/// </summary>
		public void RepopulateContainersToSynchronize(string userId)
		{
			using (var ndSyncStorage = ndSyncStorageProvider.GetNdSyncStorage())
			{
				// The query is wrapped in a lambda together with the open storage, so it only runs
				// when the function from the factory is invoked, which happens while ndSyncStorage
				// is still inside the using block.
				var synchronizationFunctionModel = new SynchronizationFunctionModel<List<SyncItem>>()
										.InitModel(ndSyncStorage, typeof(SyncItem), () => ndSyncStorage.SyncItems.GetSynchronizedContainers(userId).AsNoTracking().ToList(), RefreshMode.StoreWins);

				var synchronizedContainerSyncItems = synchronizationFactory.CreateSynchronizationFunction(synchronizationFunctionModel).GetFunction();

				AddContainersToSynchronize(synchronizedContainerSyncItems);
			}
		}

		 /// <summary>
		 /// ConcurrentDictionary.Values returns a snapshot, so later adds or removes do not change
		 /// a collection already returned.
		 /// </summary>
		 public IEnumerable<ContainerToSynchronize> GetContainersToSynchronize() => containersToCheckSyncChangesFor.Values;

		public void AddContainerToSynchronize(SyncItem synchronizedContainerSyncItem)
		{
			// Containers resolved as NdSyncContainerType.Workspace are never tracked.
			if (!CheckIfSyncRequestsAreSupported(synchronizedContainerSyncItem)) { return; }

			var containerToSynchronize = new ContainerToSynchronize
			{
				EnvelopeId = synchronizedContainerSyncItem.EnvelopeId,
				UserId = synchronizedContainerSyncItem.UserId
			};
			// TryAdd returns false on a duplicate envelope id and leaves the first entry
			// unchanged.
			containersToCheckSyncChangesFor.TryAdd(containerToSynchronize.EnvelopeId, containerToSynchronize);
		}

		public void AddContainersToSynchronize(IEnumerable<SyncItem> synchronizedContainerSyncItems)
		{
			foreach (var synchronizedContainerSyncItem in synchronizedContainerSyncItems)
			{
				AddContainerToSynchronize(synchronizedContainerSyncItem);
			}
		}

		public void RemoveContainer(SyncItem containerSyncItem) => RemoveContainerByKey(containerSyncItem.EnvelopeId);

		public void RemoveContainer(ContainerToSynchronize containerToSynchronize) => RemoveContainerByKey(containerToSynchronize.EnvelopeId);

		public void RemoveAllContainers() => containersToCheckSyncChangesFor.Clear();

		private bool CheckIfSyncRequestsAreSupported(SyncItem containerSyncItem)
		{
			return envelopeIdToNdSyncContainerTypeConverter
				.GetNdSyncContainerType(containerSyncItem.EnvelopeId) != NdSyncContainerType.Workspace;
		}

		/// <summary>
		/// Removing a key that is not present is a silent no-op.
		/// </summary>
		private void RemoveContainerByKey(string containerKey) => containersToCheckSyncChangesFor.TryRemove(containerKey, out var _);
	}
}
