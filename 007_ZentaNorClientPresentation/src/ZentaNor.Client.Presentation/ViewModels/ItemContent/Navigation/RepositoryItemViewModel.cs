/*
 * Presents a repository node. It can limit which cabinets appear beneath it using CabinetsToShow.
 * SetChildren keeps every child that is not a cabinet. A cabinet child is kept only when a display
 * setting names both this repository and that cabinet, and that setting's forbidden container
 * types are applied to the kept cabinet. With no settings, children pass through unchanged.
 */
using System.Linq;
using System.Collections.Generic;
using System.Windows.Media.Imaging;
using ZentaNor.Client.Presentation;
using ZentaNor.Client.Presentation.Tools;
using ZentaNor.Client.Common.Contracts.Infrastructure;
using ZentaNor.Client.Common.Contracts.Models;

namespace ZentaNor.Client.Presentation.ViewModels.ItemContent.Navigation
{
    public class RepositoryItemViewModel : ItemViewModel
    {
        private const string STRING_REPRESENTATION = "{0}{1}";

        public RepositoryItemViewModel()
            : base(true) { }

        public override void SetChildren(List<ItemViewModel> viewModels, bool inheritForbiddenContainerTypes = true)
        {
            // A null or empty CabinetsToShow turns filtering off and keeps the caller's inherit
            // flag.
            if (this.CabinetsToShow?.Any() == true)
            {
                List<ItemViewModel> filteredResults = new List<ItemViewModel>();
                foreach (ItemViewModel viewModel in viewModels)
                {
                    // check for cabinet type - check config on cabinets
                    if (!StorageItemTypeHelper.IsCabinet(viewModel.Model.ItemType))
                    {
                        filteredResults.Add(viewModel);
                    }
                    else
                    {
                        // The match is ordinal and case-sensitive on both Ids. With settings for
                        // repository R1 and cabinet C1 only, children C1, C2 and folder F under R1
                        // keep C1 and F.
                        CabinetDisplaySettings matchingSettings = CabinetsToShow.FirstOrDefault(cabinetSettings =>
                            string.Equals(cabinetSettings.RepositoryId, this.Id) &&
                            string.Equals(cabinetSettings.Id, viewModel.Id));
                        if (matchingSettings != null)
                        {
                            viewModel.HandleForbiddenness(matchingSettings.ForbiddenContainerTypes);
                            filteredResults.Add(viewModel);
                        }
                    }
                }

                // Inheritance is always off for the filtered list, whatever the caller passed, so
                // the per-cabinet forbidden types set above stay as they are.
                base.SetChildren(filteredResults, false);
            }
            else
            {
                base.SetChildren(viewModels, inheritForbiddenContainerTypes);
            }
        }

        protected override BitmapSource CreateImage(bool smallIcon)
        {
            return NdImageProvider.GetImage(Model.ItemType, smallIcon);
        }

        public List<CabinetDisplaySettings> CabinetsToShow { get; set; }

        /// <summary>
        /// Model must be a FileNameInfo; any other model type throws InvalidCastException here.
        /// </summary>
        public override string Name => ((FileNameInfo)this.Model).Name;

        public override bool AllowSearchWithinContainer => true;

        public override string ToString()
        {
            return string.Format(STRING_REPRESENTATION, Model.ItemType, Name);
        }
    }
}
