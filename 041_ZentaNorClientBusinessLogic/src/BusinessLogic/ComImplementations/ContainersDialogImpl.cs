/*
 * Exposes a container selection dialog and an add-favorite-workspace dialog by handing every call
 * to one injected proxy. The two events attach handlers straight to the proxy's events, so
 * subscribers are held by the proxy and not here. Each Show method first passes its parent window
 * handle through ComDataHelper.CheckParentWindowHandle, then forwards the checked value with the
 * other arguments unchanged. Results can be read from the events or from the two Check methods,
 * which return whatever the proxy holds. SetAuthorizationContext is also passed on, and it is
 * virtual so a subclass can extend it.
 */
using ZentaNor.Client.COM.Helpers;
using ZentaNor.Client.COM.Interfaces;

namespace ZentaNor.Client.BusinessLogic.ComImplementations
{
    public class ContainersDialogImpl : IContainersDialogImpl
    {
        /// <summary>
        /// The only state. Every member reads it, and the constructor stores it with no null check,
        /// so a null proxy shows up only as a NullReferenceException on the first forwarded call.
        /// </summary>
        private readonly IContainersDialogProxy containersDialogProxy;

        public ContainersDialogImpl(IContainersDialogProxy containersDialogProxy)
        {
            this.containersDialogProxy = containersDialogProxy;
        }

        /// <summary>
        /// Add and remove forward to the proxy's event, so this class keeps no handler list of its
        /// own and cannot raise the event itself.
        /// </summary>
        public event ContainerSelectionResultEventHandler ContainerSelectionResultEvent
        {
            add
            {
                this.containersDialogProxy.ContainerSelectionResultEvent += value;
            }

            remove
            {
                this.containersDialogProxy.ContainerSelectionResultEvent -= value;
            }
        }

        public event AddFavoriteWorkspaceResultEventHandler AddFavoriteWorkspaceResultEvent
        {
            add
            {
                this.containersDialogProxy.AddFavoriteWorkspaceResultEvent += value;
            }
            remove
            {
                this.containersDialogProxy.AddFavoriteWorkspaceResultEvent -= value;
            }
        }

        public virtual void SetAuthorizationContext(IAuthorizationContext context)
        {
            this.containersDialogProxy.SetAuthorizationContext(context);
        }

        /// <summary>
        /// Optional arguments keep their declared order in the proxy call. For example,
        /// ShowContainerSelectionDialog("Pick", "Select") forwards "Pick", "Select", null, null,
        /// null, true, the checked handle for null, and true.
        /// </summary>
        public void ShowContainerSelectionDialog(string dialogTitle, string selectButtonCaption, string cabinetId = null,
            IProfileAttributesCollection attributes = null,string initialNavigationPath = null, bool showProfileAttributes = true, object parentWindowHandle=null, bool raiseEvent = true)
        {
            var parentWindowHandleChecked = ComDataHelper.CheckParentWindowHandle(parentWindowHandle);
            this.containersDialogProxy.ShowContainerSelectionDialog(dialogTitle, selectButtonCaption, cabinetId, attributes, initialNavigationPath, showProfileAttributes, parentWindowHandleChecked, raiseEvent);
        }

        /// <summary>
        /// Works the same way as the container dialog, but with only a cabinet id, the checked
        /// handle and raiseEvent.
        /// </summary>
        public void ShowAddFavoriteWorkspaceDialog(string cabinetID, object parentWindowHandle=null, bool raiseEvent = true)
        {
            var parentWindowHandleChecked = ComDataHelper.CheckParentWindowHandle(parentWindowHandle);
            this.containersDialogProxy.ShowAddFavoriteWorkspaceDialog(cabinetID, parentWindowHandleChecked, raiseEvent);
        }

        public IAddFavoriteWorkspaceResult CheckAddFavoriteWorkspaceResult()
        {
            return this.containersDialogProxy.CheckAddFavoriteWorkspaceResult();
        }

        public IContainerSelectionResult CheckContainerSelectionResult()
        {
            return this.containersDialogProxy.CheckContainerSelectionResult();
        }
    }
}
