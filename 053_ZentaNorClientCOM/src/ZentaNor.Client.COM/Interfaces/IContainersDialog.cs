using System;
using System.Runtime.InteropServices;

namespace ZentaNor.Client.COM.Interfaces
{
    /// <summary>
    /// Exposes methods to show one of the container selection dialogs.
    /// </summary>
    [ComVisible(true)]
    [Guid("D5699211-DACA-4D4C-959E-C6E747086BC4")]
    [InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    public interface IContainersDialog
    {
        /// <summary>
        /// Sets an authorization context. It is recommended to call this method after a container dialog is shown.
        /// </summary>
        /// <param name="context">An authorization context representing user authorization information. Can be obtained via the <see cref="IAuthHelper.GetAuthorizationContext"/> method.</param>
        [DispId(1)]
        void SetAuthorizationContext(IAuthorizationContext context);

        /// <summary>
        /// Shows the container selection dialog and optionally raises the <see cref="IContainersDialogEvents.ContainerSelectionResultEvent"/> event when a container is selected.
        /// </summary>
        /// <param name="dialogTitle">The title of the dialog.</param>
        /// <param name="selectButtonCaption">The caption of the select button.</param>
        /// <param name="cabinetId">The ID of the starting cabinet. If omitted, the dialog will start at the user's personal cabinet.</param>
        /// <param name="attributes">Profile attributes to validate before selecting a container.</param>
        /// <param name="initialNavigationPath">A '|'-delimited string representing a navigation path to expect in the dialog when it opens. If the value is Null, the dialog will show containers at the root level of the selected cabinet.</param>
        /// <param name="showProfileAttributes">False if profile attributes should be hidden; otherwise, True (default).</param>
        /// <param name="parentWindowHandle">A window handle of the window that will be the parent of the dialog. Pass IntPtr.Zero if no parent window is used.</param>
        /// <param name="raiseEvent">True if the event should be raised; otherwise, False.</param>
        [DispId(2)]
        void ShowContainerSelectionDialog(string dialogTitle, string selectButtonCaption, string cabinetId = null, IProfileAttributesCollection attributes = null, string initialNavigationPath = null, bool showProfileAttributes = true, object parentWindowHandle = null, bool raiseEvent = true);

        /// <summary>
        /// Shows a dialog to add a Favorities Workspace for the selected user.
        /// </summary>
        /// <param name="cabinetID">The ID of the cabinet where the workspace should be added.</param>
        /// <param name="parentWindowHandle">A window handle of the window that will be the parent of the dialog. Pass IntPtr.Zero if no parent window is used.</param>
        /// <param name="raiseEvent">True if the event should be raised; otherwise, False.</param>
        [DispId(3)]
        void ShowAddFavoriteWorkspaceDialog(string cabinetID, object parentWindowHandle = null, bool raiseEvent = true);

        /// <summary>
        /// Returns the result of the Add Favorite Workspace dialog by value. 
        /// </summary>
        /// <returns>A result of the Add Favorite Workspace dialog.</returns>
        [DispId(4)]
        IAddFavoriteWorkspaceResult CheckAddFavoriteWorkspaceResult(); 

        /// <summary>
        /// Returns the result of the Container Selection dialog by value. 
        /// </summary>
        /// <returns>A result of the Container Selection dialog.</returns>
        [DispId(5)]
        IContainerSelectionResult CheckContainerSelectionResult();
    }
}
