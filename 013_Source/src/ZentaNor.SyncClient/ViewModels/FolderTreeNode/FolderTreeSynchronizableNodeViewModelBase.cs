/*
 * Tracks and changes whether a tree node is selected for synchronization. A node is synced when
 * the user chose it (IsSyncedByUser) or when its synchronizable parent is synced
 * (IsSyncedByParent). Setting either flag raises IsSynced and pushes the state to loaded children
 * that the user has not chosen. Initialize reads the starting state from the synced container list
 * and any pending SyncContainerOperation. It then wires SelectNodeCommand to add or remove the
 * container, which saves or deletes pending operations through the adapter and copies the user
 * flag to a connected node. Unchecking a node inside a synced ancestor instead asks the user to
 * unsync the topmost synced ancestor.
 */
using System.Linq;
using ZentaNor.Client.Common.Contracts.Interfaces;
using ZentaNor.SyncClient.Common.DAL;
using ZentaNor.SyncClient.Common.DAL.Models;
using ZentaNor.SyncClient.Common.Helpers;
using ZentaNor.SyncClient.Common.Infrastructure.AbstractEntity;
using ZentaNor.SyncClient.ViewModels.Factories;
using ZentaNor.SyncClient.Views;
using ReactiveUI;
using System;
using System.IO;
using System.Linq.Expressions;
using System.Runtime.CompilerServices;

namespace ZentaNor.SyncClient.ViewModels.FolderTreeNode
{
    /// <summary>
    /// Base class for folder tree synchronizable view model entities.
    /// </summary>
    public abstract class FolderTreeSynchronizableNodeViewModelBase : FolderTreeNodeViewModelBase
    {
        /// <summary>
        /// Stores pending add and remove operations, looked up by Id and UserId.
        /// </summary>
        private readonly ISyncContainerOperationsAdapter syncContainerOperationAdapter;
        /// <summary>
        /// Backing fields, written only through the properties so that notification and child
        /// propagation always happen.
        /// </summary>
        private bool isSyncedByUser;
        private bool isSyncedByParent;

        protected FolderTreeSynchronizableNodeViewModelBase(IFolderTreeNodeViewModelFactory folderTreeNodeViewModelFactory,
            IDialogFactory dialogFactory,
            IExceptionLogger exceptionLogger,
            ISyncContainerOperationsAdapter syncContainerOperationAdapter,
            IActionLogger actionLogger)
            : base(folderTreeNodeViewModelFactory, dialogFactory, exceptionLogger, actionLogger)
        {
            this.syncContainerOperationAdapter = syncContainerOperationAdapter;
        }

        /// <summary>
        /// Example: an unchosen child of a synced folder has isSyncedByUser false but reports true
        /// through IsSyncedByParent.
        /// </summary>
        public bool IsSynced => IsSyncedByUser || IsSyncedByParent;
        /// <summary>
        /// Null until Initialize creates it.
        /// </summary>
        public IReactiveCommand<object> SelectNodeCommand { get; private set; }

        protected bool IsSyncedByUser
        {
            get => isSyncedByUser;
            set
            {
                isSyncedByUser = value;
                this.RaisePropertyChanged(nameof(IsSynced));
                // Children the user chose themselves keep their state. Each other loaded child
                // gets the new user flag as its parent flag, and its own setter carries that
                // further down.
                foreach (FolderTreeSynchronizableNodeViewModelBase childNode in Children.OfType<FolderTreeSynchronizableNodeViewModelBase>().Where(node => !node.IsSyncedByUser))
                {
                    childNode.IsSyncedByParent = IsSyncedByUser;
                }
            }
        }

        protected bool IsSyncedByParent
        {
            get => isSyncedByParent;
            set
            {
                isSyncedByParent = value;
                this.RaisePropertyChanged(nameof(IsSynced));
                // Skips children the user chose, as in IsSyncedByUser.
                foreach (FolderTreeSynchronizableNodeViewModelBase childNode in Children.OfType<FolderTreeSynchronizableNodeViewModelBase>().Where(node => !node.IsSyncedByUser))
                {
                    // Passes IsSynced, not the parent flag. Example: if node A is chosen by the
                    // user and A.IsSyncedByParent turns false, its unchosen child still receives
                    // true because A stays synced.
                    childNode.IsSyncedByParent = IsSynced;
                }
            }
        }

        public override FolderTreeNodeViewModelBase Initialize(FolderTreeNodeViewModelBase parentTreeItemViewModelBase)
        {
            // The base call attaches the parent before the sync state is read, because that state
            // depends on Parent and Id.
            base.Initialize(parentTreeItemViewModelBase);
            InitializeSynchronizedState();
            // A new command and subscription are made on each Initialize. The parameter must be a
            // boxed bool, because anything else fails at the cast.
            SelectNodeCommand = ReactiveCommand.Create();
            SelectNodeCommand
                .Subscribe(isChecked => HandleSynchronizedStateChange((bool)isChecked));
            return this;
        }

        protected virtual void AddContainerToSynchronization(SyncContainerOperation syncContainerOperation)
        {
            // With no pending operation, an add operation is saved. A pending remove is deleted
            // instead, which cancels it, and a pending add is left as it is.
            if (syncContainerOperation == null)
            {
                CreateAndSaveContainerSyncOperation(true);
            }
            else if (!syncContainerOperation.AddToSynchronization)
            {
                syncContainerOperationAdapter.DeleteContainerOperation(syncContainerOperation);
            }
            // The user flag is set in every case, and the connected node then receives the same
            // flag.
            IsSyncedByUser = true;
            UpdateConnectedNodeSyncState();
        }

        private void InitializeSynchronizedState()
        {
            // Both sides go through GetFormattedEnvelope, so differently formatted forms of one
            // envelope match; a null list counts as not synced.
            IsSyncedByUser = SyncedContainersIds?.Select(k => k.GetFormattedEnvelope()).Contains(Id.GetFormattedEnvelope()) ?? false;
            SyncContainerOperation syncContainerOperation = GetSyncContainerOperation();
            // A pending operation overrides the stored list: a pending add marks the node chosen,
            // and a pending remove marks it unchosen.
            if (syncContainerOperation != null)
            {
                IsSyncedByUser = syncContainerOperation.AddToSynchronization;
            }
            var parentNode = GetSynchronizableParentNode(this);
            // A node whose parent is not synchronizable, such as a folder under a cabinet group
            // node, keeps IsSyncedByParent false.
            if (parentNode == null)
            {
                return;
            }
            // Needed because the parent's setters reach only children already in Children, so a
            // child loaded later copies the parent's IsSynced here.
            IsSyncedByParent = parentNode.IsSynced;
        }

        private void HandleSynchronizedStateChange(bool isAddedToSynchronization)
        {
            // Fetched again on every toggle so the add or remove decision sees the latest pending
            // state.
            SyncContainerOperation syncContainerOperation = GetSyncContainerOperation();
            if (isAddedToSynchronization)
            {
                AddContainerToSynchronization(syncContainerOperation);
            }
            else
            {
                RemoveContainerFromSynchronization(syncContainerOperation);
            }
        }

        private SyncContainerOperation GetSyncContainerOperation()
        {
            return syncContainerOperationAdapter.GetSyncContainerOperationById(Id, UserId);
        }

        private void RemoveContainerFromSynchronization(SyncContainerOperation syncContainerOperation)
        {
            // While the direct parent is synced, this node cannot be unsynced on its own, so
            // nothing is saved for it and the user is asked about the topmost synced ancestor
            // instead.
            if (CheckIfParentNodeIsSynced())
            {
                HandleSyncedParentChildItemUnsync();
                return;
            }
            // With no pending operation, a remove operation is saved. A pending add is deleted,
            // which cancels it, and a pending remove stays.
            if (syncContainerOperation == null)
            {
                CreateAndSaveContainerSyncOperation(false);
            }
            else if(syncContainerOperation.AddToSynchronization)
            {
                syncContainerOperationAdapter.DeleteContainerOperation(syncContainerOperation);
            }
            IsSyncedByUser = false;
            UpdateConnectedNodeSyncState();
        }

        private bool CheckIfParentNodeIsSynced()
        {
            var parentNode = GetSynchronizableParentNode(this);
            // Only the direct parent is checked, and only when it is synchronizable.
            return parentNode != null && parentNode.IsSynced;
        }

        private FolderTreeSynchronizableNodeViewModelBase GetSynchronizableParentNode(FolderTreeSynchronizableNodeViewModelBase synchronizableFolderTreeNodeViewModel)
        {
            return synchronizableFolderTreeNodeViewModel.Parent as FolderTreeSynchronizableNodeViewModelBase;
        }

        private void HandleSyncedParentChildItemUnsync()
        {
            FolderTreeSynchronizableNodeViewModelBase topSyncedParentNode = GetTopSyncedParentNode();
            if (ConfirmTopSyncedParentUnsync(topSyncedParentNode))
            {
                // Executing the ancestor's own command with false runs the remove path on it. Its
                // parent is not synced, so it clears its flag and, through its setters, the flags
                // it pushed down.
                topSyncedParentNode.SelectNodeCommand.Execute(false);
            }
            // Raised even when the user declines, so bindings read IsSynced again, which this path
            // leaves unchanged in that case.
            this.RaisePropertyChanged(nameof(IsSynced));
        }

        private void CreateAndSaveContainerSyncOperation(bool isContainerAddedToSynchronization)
        {
            var syncContainerOperation = new SyncContainerOperation()
            {
                UserId = UserId,
                Id = Id,
                AddToSynchronization = isContainerAddedToSynchronization,
                ContainerPath = System.IO.Path.Combine(Path, Name)
            };
            syncContainerOperationAdapter.SaveContainerOperation(syncContainerOperation);
        }

        private FolderTreeSynchronizableNodeViewModelBase GetTopSyncedParentNode()
        {
            FolderTreeSynchronizableNodeViewModelBase previousSyncedParent = null;
            FolderTreeSynchronizableNodeViewModelBase consideredParentNode = GetSynchronizableParentNode(this);
            // Climbs while each synchronizable parent is synced and returns the last one reached.
            // Example: Root (not synced) > A (synced) > B (synced) > this gives A. The loop
            // returns null when the direct parent is not synced, which callers rule out with
            // CheckIfParentNodeIsSynced.
            while(consideredParentNode != null && consideredParentNode.IsSynced)
            {
                previousSyncedParent = consideredParentNode;
                consideredParentNode = GetSynchronizableParentNode(previousSyncedParent);
            }
            return previousSyncedParent;
        }

        private void UpdateConnectedNodeSyncState()
        {
            // Only a synchronizable connected node is updated.
            if (!(ConnectedNode is FolderTreeSynchronizableNodeViewModelBase connectedFolderTreeSynchronizableNode))
            {
                return;
            }
            // The target's setter propagates to its own children but does not call this method, so
            // the pair cannot update each other in a loop.
            connectedFolderTreeSynchronizableNode.IsSyncedByUser = IsSyncedByUser;
        }

        private bool ConfirmTopSyncedParentUnsync(FolderTreeSynchronizableNodeViewModelBase topSyncedParentFolderTreeNode)
        {
            FolderTreeSynchronizableNodeViewModelBase folderTreeNodeToExpand = GetTopSyncedParentFolderTreeNodeClone(topSyncedParentFolderTreeNode);
            // The dialog receives a clone of the ancestor, not the node in the tree, with full
            // expansion switched on for that clone.
            folderTreeNodeToExpand.ExpandHierarchyCompletely = true;
            var unsyncConfirmationViewModel = new UnsyncConfirmationViewModel(folderTreeNodeToExpand);
            // GetValueOrDefault treats a null dialog result as a decline.
            return DialogFactory.ShowDialog<UnsyncConfirmation>(unsyncConfirmationViewModel).GetValueOrDefault();
        }

        private FolderTreeSynchronizableNodeViewModelBase GetTopSyncedParentFolderTreeNodeClone(FolderTreeSynchronizableNodeViewModelBase topSyncedParentFolderTreeNode)
        {
            var topSyncedParentFolderTreeNodeClone = topSyncedParentFolderTreeNode.Clone() as FolderTreeSynchronizableNodeViewModelBase;
            // Initialize is run on the clone with a null parent, which reads its sync state again
            // and gives it its own SelectNodeCommand subscription.
            topSyncedParentFolderTreeNodeClone.Initialize(null);
            return topSyncedParentFolderTreeNodeClone;
        }
    }
}
