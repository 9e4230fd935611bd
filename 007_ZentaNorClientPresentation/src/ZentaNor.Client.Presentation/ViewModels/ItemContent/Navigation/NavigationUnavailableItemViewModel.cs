/*
 * Serves as an inline error row placed under a parent, carrying an ErrorMessage and a refresh
 * hook. RefreshContent hands a completion callback to RefreshAction. IsRefreshing guards against
 * starting a second refresh while one is marked as running.
 */
using System;
using System.Windows.Media.Imaging;
using ZentaNor.Client.Common.Contracts.Models;
using ZentaNor.Client.Presentation.Tools;
using ReactiveUI;

namespace ZentaNor.Client.Presentation.ViewModels.ItemContent.Navigation
{
    public class NavigationUnavailableItemViewModel : ItemViewModel, IInlineErrorItem
    {
        private const string ID = nameof(NavigationUnavailableItemViewModel);

        private string errorMessage;

        private bool isRefreshing;

        /// <summary>
        /// Set by the owner; it receives the completion callback passed to RefreshContent.
        /// </summary>
        public Action<Action> RefreshAction { get; set; }

        public NavigationUnavailableItemViewModel(ItemViewModel parentViewModel)
            : base(false)
        {
            Parent = parentViewModel;
        }

        public void RefreshContent(Action onRefreshCompleted)
        {
            // A second call while IsRefreshing is true is ignored, including its callback. This
            // class never sets the flag back to false. With no RefreshAction the flag is still
            // set, but the callback is not invoked.
            if (!IsRefreshing)
            {
                IsRefreshing = true;
                RefreshAction?.Invoke(onRefreshCompleted);
            }
        }

        protected override BitmapSource CreateImage(bool smallIcon)
        {
            // Always asks for the small FolderShortcut image, whatever smallIcon is.
            return NdImageProvider.GetImage(StorageItemType.FolderShortcut, true);
        }

        public override bool IsContainer { get { return false; } }

        public override bool IsEnabled { get { return true; } }

        public override string Name { get { return string.Empty; } }

        public override string Id
        {
            get
            {
                return ID;
            }
        }

        public string ErrorMessage
        {
            get
            {
                return errorMessage;
            }
            set
            {
                this.RaiseAndSetIfChanged(ref errorMessage, value);
            }
        }

        public bool IsRefreshing
        {
            get
            {
                return isRefreshing;
            }
            set
            {
                this.RaiseAndSetIfChanged(ref isRefreshing, value);
            }
        }
    }
}
