/*
 * Holds the bindable state of an overlay panel: an image, a message text and an optional
 * grant-access link. BuildMessageForDirectory picks the image and text from the directory view
 * model's runtime type. It then calls InitializeGrantAccessRequest, which stores the request link
 * and enables GrantAccessCommand; that command starts a process with the link. BuildPanelContent
 * sets the text and image directly instead. GrantAccessRequestInfoLoaded is false while content is
 * being rebuilt and turns true once grant-access info has been applied.
 */
using System;
using System.Collections.Concurrent;
using System.Windows.Media.Imaging;
using ZentaNor.Client.Common.Extensions;
using ZentaNor.Client.Common.Contracts;
using ZentaNor.Client.Common.Contracts.Interfaces;
using ZentaNor.Client.Presentation.ViewModels.ItemContent.Navigation;
using ZentaNor.Client.Presentation.Properties;
using ZentaNor.Rest.Contracts.Models.V1;
using ReactiveUI;

namespace ZentaNor.Client.Presentation.ViewModels
{
    public class DirectoryContentIsNotAvailableOverlayPanelViewModel : ViewModelReactiveObject
    {
        /// <summary>
        /// Pack URI of the image used for search view models; BitmapImage loads it from the
        /// application's resources.
        /// </summary>
        private const string SAERCH_IMAGE = "pack://application:,,,/ZentaNor;component/Images/DirectoryContentIsNotAvailableImages/NoPaperDocumentPreview.png";
        private BitmapSource messageImage;
        private string messageText;
        private string grantAccessRequestLink;
        private string grantAccessLinkText;
        private bool canGrantAccessToDirectoryContent;
        private bool grantAccessRequestInfoLoaded;
        /// <summary>
        /// Images keyed by the view model's runtime type, so each type's image is built once and
        /// reused; a null result is stored and reused the same way.
        /// </summary>
        private readonly ConcurrentDictionary<Type, BitmapSource> imagesCache = new ConcurrentDictionary<Type, BitmapSource>();

        public DirectoryContentIsNotAvailableOverlayPanelViewModel(IProcessesHelper processHelper)
        {
            // The command can execute only while CanGrantAccessToDirectoryContent is true, since
            // WhenAnyValue feeds it the current and every later value. On completion it starts a
            // process with grantAccessRequestLink, the value last stored by
            // InitializeGrantAccessRequest.
            GrantAccessCommand = ((ReactiveUI.ReactiveCommand<object>)ReactiveUI.ReactiveCommand.Create(this.WhenAnyValue(vm => vm.CanGrantAccessToDirectoryContent))
                .OnExecuteCompleted(_ =>
                {
                    processHelper.StartProcess(grantAccessRequestLink);
                }))
                .DisposeWith(this);
        }

        public BitmapSource MessageImage
        {
            get { return messageImage; }
            set { this.RaiseAndSetIfChanged(ref messageImage, value); }
        }
        public string GrantAccessLinkText
        {
            get { return grantAccessLinkText; }
            set { this.RaiseAndSetIfChanged(ref grantAccessLinkText, value); }
        }

        public bool GrantAccessRequestInfoLoaded
        {
            get { return grantAccessRequestInfoLoaded; }
            set { this.RaiseAndSetIfChanged(ref grantAccessRequestInfoLoaded, value); }
        }

        public bool CanGrantAccessToDirectoryContent
        {
            get { return canGrantAccessToDirectoryContent; }
            set { this.RaiseAndSetIfChanged(ref canGrantAccessToDirectoryContent, value); }
        }

        public string MessageText
        {
            get { return messageText;}
            set { this.RaiseAndSetIfChanged(ref messageText, value); }
        }
        public IReactiveCommand<object> GrantAccessCommand { get; private set; }

        public void BuildMessageForDirectory(ItemViewModel directoryViewModel,
            GrantAccessRequestInfo grantAccessRequestInfo)
        {
            // Cleared first so bindings see the grant-access info as not loaded until
            // InitializeGrantAccessRequest sets it back to true at its end.
            GrantAccessRequestInfoLoaded = false;
            // GetOrAdd calls SelectImageForDirectory only on the first request for this runtime
            // type; a second SearchItemViewModel, for example, gets the cached image.
            MessageImage = imagesCache.GetOrAdd(directoryViewModel.GetType(),
                _ => SelectImageForDirectory(directoryViewModel));
            MessageText = SelectMessageForDirectory(directoryViewModel);
            InitializeGrantAccessRequest(grantAccessRequestInfo);
        }

        public void BuildPanelContent(string messageText, BitmapSource messageImage)
        {
            GrantAccessRequestInfoLoaded = false;
            MessageImage = messageImage;
            MessageText = messageText;
        }

        public void InitializeGrantAccessRequest(GrantAccessRequestInfo grantAccessRequestInfo)
        {
            // A null info disables the command; the link and link text then keep whatever values
            // they held before.
            CanGrantAccessToDirectoryContent = grantAccessRequestInfo != null;

            if (CanGrantAccessToDirectoryContent)
            {
                grantAccessRequestLink = grantAccessRequestInfo.GrantAccessRequestUrl;
                GrantAccessLinkText = grantAccessRequestInfo.LinkText;
            }

            GrantAccessRequestInfoLoaded = true;
        }

        private BitmapSource SelectImageForDirectory(ItemViewModel directoryViewModel)
        {
            // Only SearchItemViewModel gets an image; any other type yields null.
            BitmapSource messageImageSource = null;
            if (directoryViewModel is SearchItemViewModel)
            {
                messageImageSource = new BitmapImage(new Uri(SAERCH_IMAGE));
            }
            // Freeze makes a chosen bitmap read-only, so the single cached instance can be shared
            // by later calls and across threads.
            messageImageSource.NullCheck(b => b.Freeze());
            return messageImageSource;
        }

        private string SelectMessageForDirectory(ItemViewModel directoryViewModel)
        {
            // Any type other than SearchItemViewModel gets an empty message.
            string directoryMessage = string.Empty;
            if (directoryViewModel is SearchItemViewModel)
            {
                directoryMessage = Resources.SearchNoDocumentOrLocationMessage;
            }
            return directoryMessage;
        }
    }
}
