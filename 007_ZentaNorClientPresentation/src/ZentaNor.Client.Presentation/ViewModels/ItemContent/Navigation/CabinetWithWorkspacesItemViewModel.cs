/*
 * Shows a cabinet node that is already expanded when created, takes its name from a FileNameInfo
 * model and reports its children as not sortable.
 */
using System.Collections.Generic;
using System.Windows.Media.Imaging;
using ZentaNor.Client.Common.Contracts.Infrastructure;
using ZentaNor.Client.Common.Contracts.Models;
using ZentaNor.Client.Presentation.Annotations;
using ZentaNor.Client.Presentation.Tools;

namespace ZentaNor.Client.Presentation.ViewModels.ItemContent.Navigation
{
    [UsedImplicitly]
    public class CabinetWithWorkspacesItemViewModel : NdContainerItemViewModel
    {
        private const string STRING_REPRESENTATION = "Cabinet {0}";
        public CabinetWithWorkspacesItemViewModel()
            : base(true)
        {
            IsExpanded = true;
        }

        /// <summary>
        /// Left empty without a base call, so the base class's handling of a newly set child list
        /// does not run for cabinets.
        /// </summary>
        protected override void OnChildrenSet(ref List<ItemViewModel> infos)
        {
        }

        protected override BitmapSource CreateImage(bool smallIcon)
        {
            return NdImageProvider.GetImage(StorageItemType.Cabinet, smallIcon);
        }

        public override string Name
        {
            get
            {
                // Model must be a FileNameInfo; any other model type makes this cast throw
                // InvalidCastException.
                return ((FileNameInfo)Model).Name;
            }
        }

        public override string ToString()
        {
            // For a cabinet named Finance this gives "Cabinet Finance".
            return string.Format(STRING_REPRESENTATION, Name);
        }

        public override bool IsChildItemsSortable { get { return false; } }
    }
}
