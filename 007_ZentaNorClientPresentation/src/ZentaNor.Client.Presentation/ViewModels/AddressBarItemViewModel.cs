using System.Collections.Generic;
using System.Linq;
using ZentaNor.Client.Common.Contracts.Models;
using ZentaNor.Client.Presentation.ViewModels.ItemContent.Navigation;
using ReactiveUI;

namespace ZentaNor.Client.Presentation.ViewModels
{
    /// <summary>
    /// A step of the address bar's path: its title, the navigation item, server path item or location tree it stands for,
    /// whether it is shown and can be navigated to, and its neighbours on the path.
    /// </summary>
    public class AddressBarItemViewModel : ReactiveObject
    {
        private string title;
        private bool isVisibleInAddressbar = true;
        private bool isNavigationEnabled = true;

        public string Title
        {
            get => title;
            set => this.RaiseAndSetIfChanged(ref title, value);
        }

        public object Tag { get; set; }

        public bool IsVisibleInAddressbar
        {
            get => isVisibleInAddressbar;
            set => this.RaiseAndSetIfChanged(ref isVisibleInAddressbar, value);
        }

        public bool IsNavigationEnabled
        {
            get => isNavigationEnabled;
            set => this.RaiseAndSetIfChanged(ref isNavigationEnabled, value);
        }

        /// <summary>Gets the step before this one on the path.</summary>
        public AddressBarItemViewModel Parent { get; private set; }

        /// <summary>Gets the step after this one on the path (null for the last one).</summary>
        public AddressBarItemViewModel Child { get; private set; }

        /// <summary>Joins the steps of a path to their neighbours.</summary>
        public static List<AddressBarItemViewModel> LinkItems(List<AddressBarItemViewModel> items)
        {
            for (var i = 0; items != null && i < items.Count; i++)
            {
                items[i].Parent = i > 0 ? items[i - 1] : null;
                items[i].Child = i < items.Count - 1 ? items[i + 1] : null;
            }

            return items;
        }

        /// <summary>Gets the server path of the location tree this step stands for.</summary>
        public List<NdPathItem> GetPath()
        {
            return (Tag as LocationsTree)?.GetPath() ?? new List<NdPathItem>();
        }

        /// <summary>Gets the ids of the path up to this step, from the first one.</summary>
        public List<string> GetIdsPath()
        {
            var ids = new List<string>();
            for (var item = this; item != null; item = item.Parent)
            {
                var id = (item.Tag as NdPathItem)?.Id ?? (item.Tag as ItemViewModel)?.Id;
                if (id != null)
                {
                    ids.Add(id);
                }
            }

            ids.Reverse();
            return ids;
        }
    }
}
