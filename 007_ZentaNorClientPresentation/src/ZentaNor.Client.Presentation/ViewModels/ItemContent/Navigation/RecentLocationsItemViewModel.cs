/*
 * Lists recent locations and reloads them on every expand. When CabinetsToShow holds entries,
 * SetChildren keeps only children whose server path starts with a listed repository and cabinet.
 * It applies that cabinet's forbidden container types to each kept child and passes those children
 * to the base. Otherwise children go to the base unchanged.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows.Media.Imaging;
using ZentaNor.Client.Common.Contracts.Models;
using ZentaNor.Client.Presentation.Annotations;
using ZentaNor.Client.Presentation.Properties;

namespace ZentaNor.Client.Presentation.ViewModels.ItemContent.Navigation
{
    [UsedImplicitly]
    public class RecentLocationsItemViewModel : ItemViewModel
    {
        private const string ID = "RecentLocations";
        public RecentLocationsItemViewModel()
            : base(true)
        {
        }

        public override void SetChildren(List<ItemViewModel> viewModels, bool inheritForbiddenContainerTypes = true)
        {
            // A null or empty CabinetsToShow skips filtering and keeps the caller's
            // inheritForbiddenContainerTypes value.
            if (CabinetsToShow?.Any() == true)
            {
                var filteredViewModels = new List<ItemViewModel>();
                foreach (var viewModel in viewModels)
                {
                    // ServerPath must hold at least two backslash-separated parts. For
                    // Legal\Contracts\Drafts the repository is "Legal" and the cabinet is
                    // "Contracts".
                    var splits = viewModel.ServerPath.Split('\\');
                    var repositoryName = splits[0];
                    var cabinetName = splits[1];
                    // Names are compared ordinally and case-sensitively, and the first matching
                    // settings entry wins; children with no match are dropped.
                    var targetSettings = CabinetsToShow.FirstOrDefault(cabinetSettings => string.Equals(cabinetSettings.RepositoryName, repositoryName) && string.Equals(cabinetSettings.Name, cabinetName));
                    if (targetSettings != null)
                    {
                        viewModel.HandleForbiddenness(targetSettings.ForbiddenContainerTypes);
                        filteredViewModels.Add(viewModel);
                    }
                }

                // False is passed because forbidden types were already applied to each kept child
                // from its own cabinet's settings.
                base.SetChildren(filteredViewModels, false);
            }
            else
            {
                base.SetChildren(viewModels, inheritForbiddenContainerTypes);
            }
        }

        protected override BitmapSource CreateImage(bool smallIcon)
        {
            return null;
        }

        public override string Name
        {
            get { return Resources.RecentLocations; }
        }

        public override string Id
        {
            get
            {
                return ID;
            }
        }

        public override bool IsChildItemsSortable { get { return false; } }

        public override bool ReloadOnExpand => true;

        public override bool HideExpanderIfEmpty => false;

        public override bool IsRenviDexVirtualContainer => true;

        public List<CabinetDisplaySettings> CabinetsToShow { get; set; }
    }
}
