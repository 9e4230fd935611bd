/*
 * Stands in the navigation tree for a location that could not be loaded. It holds an error message
 * for display and a caller-supplied action that retries loading. RefreshContent sets IsRefreshing
 * before calling that action, and the flag is not cleared here, so later calls do nothing until
 * other code resets it.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Microsoft.Practices.Unity;
using ZentaNor.Client.Common.Interfaces;
using ZentaNor.Client.Common.Models;
using ZentaNor.Client.Presentation.Tools;
using ReactiveUI;

namespace ZentaNor.Client.Presentation.ViewModels
{
    public class NavigationUnavailableItemViewModel : ItemViewModel
    {
        private const string ID = "NavigationUnavailableItemViewModel";
        private string errorMessage;
        private bool isRefreshing;

        private readonly Action refreshAction;

        public NavigationUnavailableItemViewModel(IUnityContainer unityContainer, INdFileExplorerAdapter ndFileExplorerAdapter, ItemViewModel parentViewModel, Action refreshAction) 
            : base(unityContainer, ndFileExplorerAdapter, null, parentViewModel, false)
        {
            this.refreshAction = refreshAction;
        }

        public void RefreshContent()
        {
            // The IsRefreshing check means repeated requests while a refresh is pending invoke the
            // action only once.
            if (!IsRefreshing)
            {
                IsRefreshing = true;

                refreshAction.Invoke();
            }
        }

        protected override Task<List<StorageItemInfo>> GetChildrenModels(bool includeNonContainerItems, string operationId)
        {
            // Has no children of its own, so asking for them throws.
            throw new NotSupportedException();
        }

        protected override System.Windows.Media.Imaging.BitmapSource CreateImage(bool smallIcon)
        {
            // Passes true for the icon size regardless of the smallIcon argument.
            return NdImageProvider.GetImage(StorageItemType.UnavailableLocation, true);
        }

        public override bool IsContainer => false;
        public override bool IsEnabled => true;
        public override string Id => ID;
        public string ErrorMessage { get { return errorMessage; } set { this.RaiseAndSetIfChanged(ref errorMessage, value); } }
        public bool IsRefreshing { get { return isRefreshing; } set { this.RaiseAndSetIfChanged(ref isRefreshing, value); } }
    }
}
