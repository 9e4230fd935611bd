/*
 * Drives a dialog that shows a message with an image above a grant-access panel, and closes the
 * dialog with a true result when that panel's grant-access command fires. Callers fill the panel
 * through one of two BuildPanelContent overloads. One takes the grant-access request info
 * directly. The other takes a resource id and fetches the info from the echoing service adapter in
 * the background. Each subscription is tied to this view model through DisposeWith.
 */
using System;
using System.Windows.Media.Imaging;
using ZentaNor.Client.Common.Contracts;
using ZentaNor.Client.Common.Contracts.Interfaces;
using ZentaNor.Client.Presentation.Tools;
using ZentaNor.Client.Common.Extensions;
using ZentaNor.Client.Common.Infrastructure;
using ZentaNor.Rest.Contracts.Models.V1;

namespace ZentaNor.Client.Presentation.ViewModels
{
    /// <summary>
    /// Directory content is not available dialog
    /// </summary>
    public class DirectoryContentIsNotAvailableDialogViewModel : DialogReactiveObject
    {
        /// <summary>
        /// Returns the component, which represents the grant access panel
        /// </summary>
        public DirectoryContentIsNotAvailableOverlayPanelViewModel GrantAccessPanel { get; }

        private readonly IExceptionLogger exceptionLogger;
        private readonly IEchoingServiceAdapter echoingServiceAdapter;

        /// <summary> 
        /// Ctor
        /// </summary>
        public DirectoryContentIsNotAvailableDialogViewModel(DirectoryContentIsNotAvailableOverlayPanelViewModel grantAccessPanel,
            IEchoingServiceAdapter echoingServiceAdapter,
            IExceptionLogger exceptionLogger)
        {
            GrantAccessPanel = grantAccessPanel;
            this.exceptionLogger = exceptionLogger;
            this.echoingServiceAdapter = echoingServiceAdapter;

            // Any value from the panel's grant-access command closes the dialog, passing true to
            // CloseDialogCommand; errors in the handler go to the exception logger.
            GrantAccessPanel.GrantAccessCommand.SubscribeUISafe(_ =>
            {
                CloseDialogCommand.Execute(true);
            }, exceptionLogger)
                .DisposeWith(this);
        }
        
        /// <summary>
        /// Makes prepare of all panel's components
        /// </summary>
        public void BuildPanelContent(string messageText, string messageImagePath, string requestedResourceId)
        {
            // new Uri throws on a relative or malformed path, so messageImagePath must be an
            // absolute URI; freezing the bitmap makes it read-only and shareable across threads in
            // WPF.
            var bitmapImage = new BitmapImage(new Uri(messageImagePath));
            bitmapImage.NullCheck(_ => _.Freeze());
            GrantAccessPanel.BuildPanelContent(messageText, bitmapImage);

            // With no resource id there is nothing to look up, so the panel gets null request info
            // and the service is never called.
            if (string.IsNullOrEmpty(requestedResourceId))
            {
                GrantAccessPanel.InitializeGrantAccessRequest(null);
                return;
            }

            // Observable.Start runs the adapter call off the calling thread; its Result is handed
            // to the panel when it arrives, and failures go to the exception logger.
            System.Reactive.Linq.Observable
                .Start(() => echoingServiceAdapter.GetGrantAccessRequestInfo(requestedResourceId))
                .SubscribeUISafe(grantAccessInfo =>
                    {
                        GrantAccessPanel.InitializeGrantAccessRequest(grantAccessInfo.Result);
                    }, exceptionLogger)
                .DisposeWith(this);
        }

        /// <summary>
        /// Makes prepare of all panel's components
        /// </summary>
        public void BuildPanelContent(string messageText, string messageImagePath, 
            GrantAccessRequestInfo grantAccessRequestInfo)
        {
            // Same image handling as the other overload, but the caller supplies the request info,
            // possibly null, and it is passed on synchronously.
            var bitmapImage = new BitmapImage(new Uri(messageImagePath));
            bitmapImage.NullCheck(_ => _.Freeze());
            GrantAccessPanel.BuildPanelContent(messageText, bitmapImage);
            GrantAccessPanel.InitializeGrantAccessRequest(grantAccessRequestInfo);
        }
    }
}
