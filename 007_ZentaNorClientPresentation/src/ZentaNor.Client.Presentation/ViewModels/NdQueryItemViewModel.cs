/*
 * Represents a saved query node whose children come from the adapter's query call, run on a
 * background task. Paging applies only when non-container items are included: the stored SkipToken
 * is sent, the returned token replaces it, and HasMoreResults is set from whether that token is
 * non-blank. A failed call yields null in place of a list.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Microsoft.Practices.Unity;
using ZentaNor.Client.Common.Interfaces;
using ZentaNor.Client.Common.Models;

namespace ZentaNor.Client.Presentation.ViewModels
{
    public class NdQueryItemViewModel : ItemViewModel
    {
        private const string STRING_REPRESENTATION = "{0} {1}";
        private readonly INdFileExplorerAdapter adapter;
        private readonly ITaskFactoryHelper taskFactoryHelper;

        public NdQueryItemViewModel(IUnityContainer conatiner, StorageItemInfo model, ItemViewModel parent, INdFileExplorerAdapter adapter, ITaskFactoryHelper taskFactoryHelper)
            : base(conatiner, adapter, model, parent)
        {
            this.adapter = adapter;
            this.taskFactoryHelper = taskFactoryHelper;
        }

        protected override Task<List<StorageItemInfo>> GetChildrenModels(bool includeNonContainerItems, string operationId)
        {
            return taskFactoryHelper.StartNew(() =>
            {
                // Container-only requests always start from an empty skip token and ask for
                // containers only, so they leave the paging state used for full listings
                // untouched.
                var content = adapter.GetQueryContent(Model, DocumentTypeFilter, includeNonContainerItems ? SkipToken : string.Empty, !includeNonContainerItems, operationId);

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

        public override Task<List<ItemViewModel>> GetDirectoryContent(bool includeNonContainerItems, bool skipChildren = false, bool order = true, string operationId = null)
        {
            // Forces skipChildren to true whenever non-container items are included. For example,
            // (true, false) becomes (true, true), while container-only calls keep the caller's
            // value.
            return base.GetDirectoryContent(includeNonContainerItems, includeNonContainerItems || skipChildren, order, operationId);
        }

        protected override System.Windows.Media.Imaging.BitmapSource CreateImage(bool smallIcon)
        {
            return Tools.NdImageProvider.GetImage(Model.ItemType, smallIcon);
        }

        public override string Name => Model.Name;

        public override string ToString()
        {
            return string.Format(STRING_REPRESENTATION, Model.ItemType, Name);
        }
    }
}
