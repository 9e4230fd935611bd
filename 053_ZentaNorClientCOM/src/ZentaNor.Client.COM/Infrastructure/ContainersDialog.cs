/*
 * Exposes the location-selection dialogs to COM clients as a wrapper around one implementation
 * object. Each Show call, Check call and event subscription, and the sign-in context, is forwarded
 * to it unchanged, and the wrapper keeps no state. Each later version derives from this class,
 * adds its own implementation object and overrides SetAuthorizationContext so that the context
 * reaches every implementation.
 */
namespace ZentaNor.Client.COM.Infrastructure
{
    using System.Runtime.InteropServices;
    using Interfaces;

    [Guid("6D413522-A586-4EE6-AC20-2D47B06C8D09")]
    [ProgId("ZentaNor.ContainersDialog")]
    [ComVisible(true)]
    [ClassInterface(ClassInterfaceType.None)]
    [ComSourceInterfaces(typeof(IContainersDialogEvents))]
    public class ContainersDialog : StandardOleMarshalObject, IContainersDialog
    {
        [ComVisible(false)]
        public IContainersDialogImpl ContainersDialogImpl { get; set; }

        public ContainersDialog(IContainersDialogImpl containersDialogImpl)
        {
            ContainersDialogImpl = containersDialogImpl;
        }

        public event ContainerSelectionResultEventHandler ContainerSelectionResultEvent
        {
            add => ContainersDialogImpl.ContainerSelectionResultEvent += value;
            remove => ContainersDialogImpl.ContainerSelectionResultEvent -= value;
        }

        public event AddFavoriteWorkspaceResultEventHandler AddFavoriteWorkspaceResultEvent
        {
            add => ContainersDialogImpl.AddFavoriteWorkspaceResultEvent += value;
            remove => ContainersDialogImpl.AddFavoriteWorkspaceResultEvent -= value;
        }

        /// <summary>
        /// Virtual so that each later version can also pass the context to its own implementation.
        /// The overrides call this method first, so the first implementation gets the context
        /// before the others.
        /// </summary>
        public virtual void SetAuthorizationContext(IAuthorizationContext context)
        {
            ContainersDialogImpl.SetAuthorizationContext(context);
        }

        /// <summary>
        /// Optional arguments, including the window handle as a raw COM value and the raiseEvent
        /// flag, go to the implementation as received. The defaults apply only to callers that omit
        /// those arguments.
        /// </summary>
        public void ShowContainerSelectionDialog(string dialogTitle, string selectButtonCaption, string cabinetId = null, IProfileAttributesCollection attributes = null, string initialNavigationPath = null, bool showProfileAttributes = true, object parentWindowHandle = null, bool raiseEvent = true)
        {
            ContainersDialogImpl.ShowContainerSelectionDialog(dialogTitle, selectButtonCaption, cabinetId, attributes, initialNavigationPath, showProfileAttributes, parentWindowHandle, raiseEvent);
        }

        public void ShowAddFavoriteWorkspaceDialog(string cabinetID, object parentWindowHandle = null, bool raiseEvent = true)
        {
            ContainersDialogImpl.ShowAddFavoriteWorkspaceDialog(cabinetID, parentWindowHandle, raiseEvent);
        }

        public IAddFavoriteWorkspaceResult CheckAddFavoriteWorkspaceResult()
        {
            return ContainersDialogImpl.CheckAddFavoriteWorkspaceResult();
        }

        public IContainerSelectionResult CheckContainerSelectionResult()
        {
            return ContainersDialogImpl.CheckContainerSelectionResult();
        }
    }
}
