/*
 * Shows a query-style container node whose icon comes from its model's ItemType and whose text
 * comes from its FileNameInfo name. Initialize must run before use: it calls the base Initialize,
 * then stores whether drops are allowed and whether the node acts as a virtual container for
 * documents. Search within the node is always allowed.
 */
using System.Windows.Media.Imaging;
using ZentaNor.Client.Common.Contracts.Infrastructure;
using ZentaNor.Client.Common.Contracts.Models;
using ZentaNor.Client.Presentation.Annotations;
using ZentaNor.Client.Presentation.Tools;

namespace ZentaNor.Client.Presentation.ViewModels.ItemContent.Navigation
{
    [UsedImplicitly]
    public class NdQueryItemViewModel : NdContainerItemViewModel
    {
        private const string STRING_REPRESENTATION = "{0} {1}";
        private bool allowDrop;
        private bool isVirtualContainerForDocuments;

        public NdQueryItemViewModel()
            : base(true)
        {
        }

        public virtual void Initialize(StorageItemInfo model, ItemViewModel parent, bool allowDrop, bool isVirtualContainerForDocuments = false)
        {
            base.Initialize(model, parent);
            this.allowDrop = allowDrop;
            // isVirtualContainerForDocuments is false when callers omit it. Both values stay fixed
            // until Initialize runs again.
            this.isVirtualContainerForDocuments = isVirtualContainerForDocuments;
        }

        protected override BitmapSource CreateImage(bool smallIcon)
        {
            return NdImageProvider.GetImage(Model.ItemType, smallIcon);
        }

        public override string Name
        {
            get
            {
                return ((FileNameInfo)Model).Name;
            }
        }

        public override bool AllowDrop { get { return allowDrop; } }

        public override bool AllowSearchWithinContainer { get { return true; } }

        public override bool IsVirtualContainerForDocuments { get { return isVirtualContainerForDocuments; } }

        public override string ToString()
        {
            // For a Workspace item named Projects this gives "Workspace Projects", using the enum
            // member name.
            return string.Format(STRING_REPRESENTATION, Model.ItemType, Name);
        }
    }
}
