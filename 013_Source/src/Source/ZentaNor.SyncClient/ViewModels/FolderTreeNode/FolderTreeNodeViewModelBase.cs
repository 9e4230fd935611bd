/*
 * Abstract base for nodes of a lazily loaded folder tree. On `Initialize` each expandable node
 * gets a single loading placeholder child. Setting `IsExpanded` to true runs
 * `GetNodeContentCommand`, which calls the subclass's `GetContent` on a worker task.
 * `HandleNodeContentResult` then replaces the placeholder with the sorted results, pairs them by
 * `Id` with the children of `ConnectedNode`, and can cascade expansion down the hierarchy.
 * Subclasses must call `Initialize` before expanding, since it creates `Children` and the command.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Reactive.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Media.Imaging;
using ZentaNor.Client.Common.Contracts.Interfaces;
using ZentaNor.Rest.Contracts.Models;
using ZentaNor.SyncClient.Common.Infrastructure.AbstractEntity;
using ZentaNor.SyncClient.Properties;
using ZentaNor.SyncClient.ViewModels.Factories;
using ReactiveUI;

namespace ZentaNor.SyncClient.ViewModels.FolderTreeNode
{
    public abstract class FolderTreeNodeViewModelBase : ReactiveObject, ICloneable
    {
        /// <summary>
        /// Backing field for `IsExpanded`; writes go through `RaiseAndSetIfChanged`, so only a real
        /// change notifies the `WhenAnyValue` subscription that starts loading.
        /// </summary>
        private bool isExpanded;

        protected FolderTreeNodeViewModelBase(IFolderTreeNodeViewModelFactory folderTreeNodeViewModelFactory, IDialogFactory dialogFactory,
            IExceptionLogger exceptionLogger, IActionLogger actionLogger)
        {
            FolderTreeNodeViewModelFactory = folderTreeNodeViewModelFactory;
            DialogFactory = dialogFactory;
            ExceptionLogger = exceptionLogger;
            ActionLogger = actionLogger;
        }

        protected IFolderTreeNodeViewModelFactory FolderTreeNodeViewModelFactory { get; private set; }

        protected IDialogFactory DialogFactory { get; private set; }

        protected IExceptionLogger ExceptionLogger { get; private set; }

        protected IActionLogger ActionLogger { get; private set; }

        public virtual string Id { get; protected set; }
        public virtual string Name { get; protected set; }
        public virtual string Path { get; protected set; }
        /// <summary>
        /// When false, `Initialize` adds no loading placeholder and the command's can-execute
        /// observable yields false, so the node never loads content.
        /// </summary>
        public virtual bool CanBeExpanded => true;

        public bool IsExpanded
        {
            get { return isExpanded; }
            set { this.RaiseAndSetIfChanged(ref isExpanded, value); }
        }

        public bool ExpandHierarchyCompletely { get; set; }
        /// <summary>
        /// Walks up the `Parent` chain until a subclass overrides this; a node with no such
        /// ancestor yields null.
        /// </summary>
        public virtual string UserId => Parent?.UserId;
        public virtual ICollection<string> SyncedContainersIds => Parent?.SyncedContainersIds;
        public FolderTreeNodeViewModelBase Parent { get; private set; }
        public ObservableCollection<FolderTreeNodeViewModelBase> Children { get; private set; }
        /// <summary>
        /// Link to the matching node in another tree, set in both directions by `ConnectNodes`;
        /// used to pair children with the same `Id` after loading.
        /// </summary>
        public FolderTreeNodeViewModelBase ConnectedNode { get; set; }

        public IReactiveCommand<OperationResult<ICollection<FolderTreeNodeViewModelBase>>> GetNodeContentCommand { get; private set; }
        protected virtual bool ShouldSortNodeContent => true;

        public abstract BitmapSource Icon { get; }

        public virtual FolderTreeNodeViewModelBase Initialize(FolderTreeNodeViewModelBase parentTreeItemViewModelBase)
        {
            Parent = parentTreeItemViewModelBase;
            // The path is the parent's path joined with the parent's name. For example, parent
            // `Path` "A" and `Name` "B" give "A\B" on Windows, and a root with no parent gets "".
            // Subclasses may overwrite this after calling `Initialize`.
            Path = System.IO.Path.Combine(Parent?.Path ?? string.Empty, Parent?.Name ?? string.Empty);

            Children = new ObservableCollection<FolderTreeNodeViewModelBase>();

            if (CanBeExpanded)
            {
                // The placeholder marks "not loaded yet"; `CheckIfContainsLoadingNode` relies on
                // it being the only child.
                var loadingNode = FolderTreeNodeViewModelFactory.CreateFolderTreeLoadingNodeViewModel(Parent);
                Children.Add(loadingNode);
            }

            GetNodeContentCommand =
                ReactiveCommand.CreateAsyncTask(Observable.Return<bool>(CanBeExpanded), _ => LoadContent());

            // Results are applied only while the placeholder is still the sole child, so a
            // repeated expansion cannot replace children that are already loaded.
            GetNodeContentCommand.Where(_ => CheckIfContainsLoadingNode()).Subscribe(HandleNodeContentResult, ex =>
            {
                ExceptionLogger.Log(ex);
                return;
            });

            GetNodeContentCommand.ThrownExceptions.Subscribe(exception =>
            {
                ExceptionLogger.Log(exception);
                return;
            });

            // Each change of `IsExpanded` to true invokes the command; collapsing does nothing.
            this.WhenAnyValue(viewModel => viewModel.IsExpanded).Where(expanded => expanded)
                .InvokeCommand(GetNodeContentCommand);
            return this;
        }

        public object Clone()
        {
            // `MemberwiseClone` is shallow, so the clone shares `Children`, `Parent`,
            // `ConnectedNode` and the command with the original.
            return MemberwiseClone();
        }

        protected abstract OperationResult<ICollection<FolderTreeNodeViewModelBase>> GetContent();

        protected void ConnectNodes(FolderTreeNodeViewModelBase node, FolderTreeNodeViewModelBase otherNode)
        {
            node.ConnectedNode = otherNode;
            otherNode.ConnectedNode = node;
        }

        private Task<OperationResult<ICollection<FolderTreeNodeViewModelBase>>> LoadContent()
        {
            if (!CheckIfContainsLoadingNode())
            {
                // Already loaded: hands back the existing children without calling `GetContent`;
                // the `Where` filter above then drops this result.
                return Task.FromResult(OperationResult.Successful<ICollection<FolderTreeNodeViewModelBase>>(Children));

            }

            return Task.Run(() => GetContent());
        }

        private bool CheckIfContainsLoadingNode()
        {
            // True only for exactly one child whose runtime type is exactly
            // `FolderTreeLoadingNodeViewModel`; subclasses of it do not count.
            return Children.Count == 1 && Children.First().GetType() == typeof(FolderTreeLoadingNodeViewModel);
        }

        private void HandleNodeContentResult(OperationResult<ICollection<FolderTreeNodeViewModelBase>> nodeContentRequest)
        {
            if (nodeContentRequest.IsSuccessful)
            {
                // Clearing first removes the loading placeholder before the results are added.
                Children.Clear();
                var folderTreeNodeViewModelBases = nodeContentRequest.Result.ToList();

                if (ShouldSortNodeContent)
                {
                    // Sorting is ordinal and case-insensitive, so "apple" sorts before "Banana"
                    // even though 'B' < 'a' in ordinal order.
                    folderTreeNodeViewModelBases
                        .Sort((node, anotherNode) =>
                            string.Compare(node.Name, anotherNode.Name, StringComparison.OrdinalIgnoreCase));
                }

                foreach (var folderTreeNodeViewModelBase in folderTreeNodeViewModelBases)
                {
                    Children.Add(folderTreeNodeViewModelBase);
                }

                // Pairing is skipped while the connected node has not loaded its own content yet.
                if (CheckIfNodesCanBeConnected())
                {
                    ConnectNodes(folderTreeNodeViewModelBases, ConnectedNode.Children);
                }

                if (ExpandHierarchyCompletely)
                {
                    ExpandChildrenNodesHierarchy();
                }
            }
            else
            {
                // Collapsing the node on failure keeps the placeholder in place, so a later
                // expansion retries the load.
                IsExpanded = false;
                DialogFactory.ShowMessageBox(Resources.LoadingFolderContentFailedMessage,
                    Resources.NdSyncCaption, MessageBoxButton.OK, MessageBoxImage.Hand);
            }
        }

        private bool CheckIfNodesCanBeConnected()
        {
            return ConnectedNode != null && !ConnectedNode.CheckIfContainsLoadingNode();
        }

        private void ConnectNodes(IEnumerable<FolderTreeNodeViewModelBase> newNodes,
            IEnumerable<FolderTreeNodeViewModelBase> connectedNodeContent)
        {
            // This is an inner join on `Id`: new nodes with no match stay unconnected. If several
            // connected children share an `Id`, the node ends up linked to the last one joined.
            var connectedNodes = newNodes.Join(connectedNodeContent, newNode => newNode.Id,
                connectedNodeNode => connectedNodeNode.Id,
                (newNode, connectedNodeNode) => new
                {
                    Node = newNode,
                    SameNode = connectedNodeNode
                });

            foreach (var connectedNode in connectedNodes)
            {
                ConnectNodes(connectedNode.Node, connectedNode.SameNode);
            }
        }

        private void ExpandChildrenNodesHierarchy()
        {
            // Each child gets the flag before it is expanded, so by the time its own content
            // arrives it cascades expansion further down.
            foreach (FolderTreeNodeViewModelBase child in Children)
            {
                child.ExpandHierarchyCompletely = true;
                child.IsExpanded = true;
            }
        }
    }
}
