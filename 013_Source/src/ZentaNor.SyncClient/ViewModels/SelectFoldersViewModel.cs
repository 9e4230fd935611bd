/*
 * Backs the dialog where the user picks folders to sync, starting from a single expanded tree node
 * for the current user. Choosing to start synchronization sets a flag and closes the dialog.
 * ProcessContainerOperationsCommand then runs on the thread pool and branches on that flag. If the
 * flag is set, it warns about pending unsync container operations and applies the sync list
 * changes. Otherwise a first login runs a full pull synchronization, and any other login discards
 * the user's pending container operations. What ProcessContainerOperations does therefore depends
 * on whether StartSynchronization ran before it.
 */
using System.Data.Entity;
using System.Diagnostics.CodeAnalysis;
using System.Reactive;
using System.Threading.Tasks;
using System.Windows.Data;
using Microsoft.AppCenter.Crashes;
using ZentaNor.Client.Common.Contracts.Interfaces;
using ZentaNor.SyncClient.Common.DAL;
using ZentaNor.SyncClient.Common.DAL.DbSetExtensions;
using ZentaNor.SyncClient.Common.DAL.Models;
using ZentaNor.SyncClient.Common.Infrastructure.AbstractEntity;
using ZentaNor.SyncClient.Common.Infrastructure.Syncing;
using ZentaNor.SyncClient.Properties;
using ZentaNor.SyncClient.ViewModels.FolderTreeNode;
using ZentaNor.SyncClient.ViewModels.Factories;
using ReactiveUI;

namespace ZentaNor.SyncClient.ViewModels
{
    public class SelectFoldersViewModel : DialogReactiveObject
    {
        private readonly ISynchronizationManager synchronizationManager;
        private readonly INotificationProvider notificationProvider;
        private readonly ISyncContainerOperationsAdapter syncContainerOperationsAdapter;

        private readonly string userId;

        private CompositeCollection nodes;

        private bool performContainerOperations;

        public SelectFoldersViewModel(IUserAdapter userAdapter, ISynchronizationManager synchronizationManager,
            INotificationProvider notificationProvider, ISyncContainerOperationsAdapter syncContainerOperationsAdapter,
            IFolderTreeNodeViewModelFactory folderTreeNodeViewModelFactory)
        {
            this.synchronizationManager = synchronizationManager;
            this.notificationProvider = notificationProvider;
            this.syncContainerOperationsAdapter = syncContainerOperationsAdapter;

            Nodes = new CompositeCollection();
            performContainerOperations = false;

            // The flag is set and the dialog closed only after the command's execution completes.
            StartSynchronizationCommand = ReactiveUI.ReactiveCommand.Create().OnExecuteCompleted(_ => StartSynchronization());
            
            // Task.Run keeps the synchronization and storage calls off the calling thread.
            ProcessContainerOperationsCommand = ReactiveUI.ReactiveCommand.CreateAsyncTask(_ => Task.Run(() => ProcessContainerOperations()));

            var userInfo = userAdapter.GetCurrentUserInfo();
            // Without a current user, userId stays null and Nodes stays empty; the commands above
            // are still created.
            if (!userInfo.HasResult)
            {
                return;
            }

            userId = userInfo.Result.Id;

            var userFolderNode = folderTreeNodeViewModelFactory.CreateUserFolderTreeNodeViewModel(userInfo.Result);
            Nodes.Add(userFolderNode);

            userFolderNode.IsExpanded = true;
        }

        public ReactiveCommand<object> StartSynchronizationCommand { get; set; }
        public ReactiveCommand<Unit> ProcessContainerOperationsCommand { get; set; }

        public CompositeCollection Nodes
        {
            get => nodes;
            set => this.RaiseAndSetIfChanged(ref nodes, value);
        }

        public bool IsFirstLoginToNdSync { get; set; }

        private void StartSynchronization()
        {
            performContainerOperations = true;
            CloseDialogCommand.Execute(null);
        }

        private void ProcessContainerOperations()
        {
            // The dialog closed without StartSynchronization having run.
            if (!performContainerOperations)
            {
                if (IsFirstLoginToNdSync)
                {
                    synchronizationManager.RunFullPullSynchronization();
                }
                else
                {
                    // Drops the pending container operations for this user, so folder selection
                    // changes made in the dialog are not applied.
                    syncContainerOperationsAdapter.DeleteUserSyncContainerOperations(userId);
                }

                return;
            }

            // The notice is shown before the changes are applied, but does not stop them from
            // being applied.
            if (syncContainerOperationsAdapter.CheckIfAnyUnsyncContainerOperationExist(userId))
            {
                notificationProvider.ShowInfoBalloonMessageForItem(Resources.UnsyncedContainers,
                    Resources.UnsyncContainersMessage, false);
            }

            synchronizationManager.ApplySyncListChanges();
        }
    }
}
