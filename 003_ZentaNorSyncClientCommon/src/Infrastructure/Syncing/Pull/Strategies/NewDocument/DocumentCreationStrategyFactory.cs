/*
 * Decides how a newly pulled document will be created locally. It builds a synchronization
 * function model whose query loads the sync items that GetChangeCommandTargetSyncItems returns for
 * the change command, using RefreshMode.StoreWins, and runs it through the injected
 * synchronization factory. It then looks for the first entry that is not a shortcut. If that entry
 * matches the command, a shortcut strategy pointing at the existing document is resolved from the
 * Unity container; otherwise a download strategy is resolved. Each strategy is initialised before
 * it is returned, so callers only need to call CreateDocument.
 */
using Microsoft.Practices.Unity;
using ZentaNor.SyncClient.Common.DAL;
using ZentaNor.SyncClient.Common.DAL.DbSetExtensions;
using ZentaNor.SyncClient.Common.DAL.Models;
using ZentaNor.SyncClient.Common.Infrastructure.NDSyncStorageSynchronizer.Interfaces;
using ZentaNor.SyncClient.Common.Infrastructure.NDSyncStorageSynchronizer.Model;
using System.Collections.Generic;
using System.Linq;
using System.Data.Entity.Core.Objects;

namespace ZentaNor.SyncClient.Common.Infrastructure.Syncing.Pull.Strategies.NewDocument
{
    public class DocumentCreationStrategyFactory : IDocumentCreationStrategyFactory
    {
        private readonly IUnityContainer unityContainer;
        private readonly ISynchronizationFactory<List<SyncItem>> synchronizationFactory;

        public DocumentCreationStrategyFactory(IUnityContainer unityContainer, ISynchronizationFactory<List<SyncItem>> synchronizationFactory)
        {
            this.unityContainer = unityContainer;
            this.synchronizationFactory = synchronizationFactory;
        }

        public IDocumentCreationStrategy GetDocumentCreationStrategy(ChangeCommand newDocumentChangeCommand, string documentTargetFolderFullPath, INdSyncStorage ndSyncStorage, string documentLocalName)
        {
            var model = new SynchronizationFunctionModel<List<SyncItem>>()
                .InitModel(ndSyncStorage, typeof(SyncItem),
                    () => ndSyncStorage.SyncItems.GetChangeCommandTargetSyncItems(newDocumentChangeCommand).ToList(),
                    RefreshMode.StoreWins);

            var synchronizationFunction = synchronizationFactory.CreateSynchronizationFunction(model);
            var readonlyResult = synchronizationFunction.GetFunction();

            // Shortcut entries are ignored, so only a real document item can become the shortcut
            // target. An empty list makes FirstOrDefault return null, which sends control to the
            // download path.
            var documentSyncItem = readonlyResult.FirstOrDefault(syncItem => !syncItem.IsShortcut);
            // SyncMod and name must both match. For example, an item with the same name but a
            // different SyncMod falls through to a fresh download.
            if (documentSyncItem != null
                && documentSyncItem.SyncMod == newDocumentChangeCommand.SyncMod
                && documentSyncItem.NdName == newDocumentChangeCommand.Name)
            {
                return unityContainer.Resolve<DocumentShortcutCreationStrategy>()
                    .Initialize(newDocumentChangeCommand, documentTargetFolderFullPath, documentSyncItem, documentLocalName);
            }

            return unityContainer.Resolve<DownloadDocumentFromWebCreationStrategy>()
                .Initialize(newDocumentChangeCommand, documentTargetFolderFullPath, documentLocalName);
        }
    }
}
