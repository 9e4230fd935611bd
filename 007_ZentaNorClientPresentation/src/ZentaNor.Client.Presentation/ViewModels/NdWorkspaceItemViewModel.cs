/*
 * Represents a workspace node whose children are fetched on a background task from the adapter for
 * the chosen WorkspacesViewType. The same paging rules as for queries apply: with non-container
 * items included, SkipToken is passed and replaced by the returned token, and HasMoreResults
 * follows it. The view type used by the latest fetch is remembered so that a later change of view
 * forces a new load.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Microsoft.Practices.Unity;
using ZentaNor.Client.Common.Infrastructure;
using ZentaNor.Client.Common.Interfaces;
using ZentaNor.Client.Common.Models;

namespace ZentaNor.Client.Presentation.ViewModels
{
    public class NdWorkspaceItemViewModel : ItemViewModel
    {
        private readonly INdFileExplorerAdapter adapter;
        private readonly ITaskFactoryHelper taskFactoryHelper;

        private WorkspacesViewTypes activeWorkspacesViewType;

        public NdWorkspaceItemViewModel(IUnityContainer container, StorageItemInfo model, ItemViewModel parent, INdFileExplorerAdapter adapter, ITaskFactoryHelper taskFactoryHelper)
            : base(container, adapter, model, parent)
        {
            this.adapter = adapter;
            this.taskFactoryHelper = taskFactoryHelper;
        }

        public WorkspacesViewTypes WorkspacesViewType { get; set; }

        protected override Task<List<StorageItemInfo>> GetChildrenModels(bool includeNonContainerItems, string operationId)
        {
            return taskFactoryHelper.StartNew(() =>
            {
                // Recorded at the start of the fetch so ForceRecreateGetChildrenTask can compare
                // it with the current setting.
                activeWorkspacesViewType = WorkspacesViewType;
                var content = adapter.GetWorkspaceContent(Model, DocumentTypeFilter, includeNonContainerItems ? SkipToken : string.Empty, !includeNonContainerItems, WorkspacesViewType, operationId);
                if (!content.HasResult)
                {
                    return null;
                }

                if (includeNonContainerItems)
                {
                    SkipToken = content.Result.Item1;
                    HasMoreResults = !string.IsNullOrWhiteSpace(SkipToken);
                }

                return content.Result.Item2;
            });
        }

        protected override System.Windows.Media.Imaging.BitmapSource CreateImage(bool smallIcon)
        {
            return Tools.NdImageProvider.GetImage(StorageItemType.Workspace, smallIcon);
        }

        /// <summary>
        /// True when the base asks for it, or when WorkspacesViewType has changed since the last
        /// fetch began, so the children task is rebuilt for the new view.
        /// </summary>
        protected override bool ForceRecreateGetChildrenTask => base.ForceRecreateGetChildrenTask || activeWorkspacesViewType != WorkspacesViewType;

        public override string Name => Model.Name;
    }
}
