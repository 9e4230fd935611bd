using System;
using System.Runtime.InteropServices;

namespace ZentaNor.Client.COM.Interfaces
{
    /// <summary>
    /// Exposes methods to show one of the container selection dialogs.
    /// </summary>
    [ComVisible(true)]
    [Guid("94B2E954-72F3-475E-8340-4375E143A5D7")]
    [InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    public interface IContainersDialog4
    {
        /// <summary>
        /// Sets an authorization context. It is recommended to call this method after a container dialog is shown.
        /// </summary>
        /// <param name="context">An authorization context representing user authorization information. Can be obtained via the <see cref="IAuthHelper.GetAuthorizationContext"/> method.</param>
        [DispId(1)]
        void SetAuthorizationContext(IAuthorizationContext context);

        /// <summary>
        /// Shows the container selection dialog and optionally raises the <see cref="IContainersDialogEvents4.ContainerSelectionResultEvent"/> event when a container is selected.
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

        /// <summary>
        /// Shows a container selection dialog that can be configured for use as a file save, copy, or move dialog and optionally raises the <see cref="IContainersDialogEvents2.ExtendedContainerSelectionResultEvent"/> event when a container is selected.
        /// </summary>
        /// <param name="dialogTitle">The title of the dialog.</param>
        /// <param name="selectButtonCaption">The caption of the select button.</param>
        /// <param name="cabinetId">The ID of the starting cabinet. If omitted, the dialog will start at the user's personal cabinet.</param>
        /// <param name="attributes">Profile attributes to validate before selecting a container.</param>
        /// <param name="allowCabinetSelection">False if the user should not have the ability to navigation among the cabinets, otherwise, True (default).</param>
        /// <param name="showFileNameEditor">True if the dialog should display a 'name' filed, otherwise, False (default).</param>
        /// <param name="initialFileName">The initial name for a new or copied file.</param>
        /// <param name="initialNavigationPath">A '|'-delimited string representing a navigation path to expect in the dialog when it opens. If the value is Null, the dialog will show containers at the root level of the selected cabinet.</param>
        /// <param name="showProfileAttributes">False if profile attributes should be hidden; otherwise, True (default).</param>
        /// <param name="parentWindowHandle">A window handle of the window that will be the parent of the dialog. Pass IntPtr.Zero if no parent window is used.</param>
        /// <param name="raiseEvent">True if the event should be raised; otherwise, False.</param>
        [DispId(6)]
        void ShowExtendedContainerSelectionDialog(
            string dialogTitle,
            string selectButtonCaption,
            string cabinetId = null,
            IProfileAttributesCollection attributes = null,
            bool allowCabinetSelection = true,
            bool showFileNameEditor = false,
            string initialFileName = null,
            string initialNavigationPath = null,
            bool showProfileAttributes = true,
            object parentWindowHandle = null,
            bool raiseEvent = true);

        /// <summary>
        /// Returns the result of the Container Selection dialog with file editor by value. 
        /// When value FileSaveResult == 1 (OK), it has the infomation (EditedFileName, FileAttributes, FileExtension and FileSize) about the file name chosen by the user.
        /// When value FileSaveResult == 2 (OverwriteConfirmed), the infomation (EditedFileName, FileAttributes, FileExtension and FileSize) represents the file being overwritten.
        /// When value FileSaveResult contains other value, the infomation will be empty.
        /// </summary>
        /// <returns>A result of the Container Selection dialog.</returns>
        [DispId(7)]
        IExtendedContainerSelectionResult CheckExtendedContainerSelectionDialogResult();

        /// <summary>
        /// Returns a result of the multiple selectioin dialog by value.
        /// </summary>
        /// <returns>The multiple selection dialog result.</returns>
        [DispId(8)]
        IMultipleSelectionDialogResult CheckMultipleSelectionDialogResult();

        /// <summary>
        /// Shows the selection of locations dialog. Pushing Ok returns the selected locations, while pushing Cancel doesn't return anything.
        /// </summary>
        /// <param name="cabinetToNavigateId">The ID of the cabinet that has to be shown in the dialog when it opens up.</param>
        /// <param name="notSelectableContainers">List of all the container IDs that will be disabled from selection. All the subcontainers of a disabled container are also automatically disabled from selection.</param>
        /// <param name="filterByCabinets">Lists of the IDs of the cabinets. Used to filter all the cabinets based on this list.</param>
        /// <param name="title">The title of the dialog.</param>
        /// <param name="mainButtonCaption">The caption of the main button (Example: "Ok").</param>
        /// <param name="parentWindowHandle">A window handle of the window that will be the parent of the dialog. Pass IntPtr.Zero if no parent window is used.</param>
        /// <param name="raiseEvent">True if the event should be raised; otherwise, False.</param>
        [DispId(9)]
        void ShowMultipleSelectionDialog(string cabinetToNavigateId, IIntegerCollection notSelectableContainers, IStringCollection filterByCabinets,
           bool getCabinetProfileAttributes = false, string title = "Select locations", string mainButtonCaption = "Ok", object parentWindowHandle = null, bool raiseEvent = true);




        /// <summary>
        /// Returns a result of the validate containers for saving.
        /// </summary>
        /// <returns>The validate containers for saving dialog result.</returns>
        [DispId(11)]
        IValidateContainersForSavingResult CheckValidateContainersForSavingResult();

        /// <summary>
        /// Validates cosntrainsts and opens SaveTo dialog corresponding for those constrainsts.
        /// </summary>
        /// <param name="locations">List of the suggested cabinet and container IDs to save documents.</param>
        /// <param name="useCabinetProfile">Value False - use container profile for validation. True - use cabinet profile for validation.</param>
        /// <param name="mainButtonCaption">The caption of the main button (Example: "Ok").</param>
        /// <param name="dialogTitle">The title of the dialog.</param>
        /// <param name="parentWindowHandle">A window handle of the window that will be the parent of the dialog. Pass IntPtr.Zero if no parent window is used.</param>
        /// <param name="raiseEvent">True if the event should be raised; otherwise, False.</param>
        [DispId(12)]
        void ValidateContainersForSaving(ILocationInfoCollection locations, bool useCabinetProfile,
        string dialogTitle = "Save", string mainButtonCaption = "Ok", object parentWindowHandle = null, bool raiseEvent = true);


        /// <summary>
        /// Shows the selection of locations dialog. Pushing Ok returns the selected locations, while pushing Cancel doesn't return anything.
        /// </summary>
        /// <param name="cabinetToNavigateId">The ID of the cabinet that has to be shown in the dialog when it opens up.</param>
        /// <param name="notSelectableContainers">List of all the container IDs that will be disabled from selection. All the subcontainers of a disabled container are also automatically disabled from selection.</param>
        /// <param name="filterByCabinets">Lists of the IDs of the cabinets. Used to filter all the cabinets based on this list.</param>
        /// <param name="title">The title of the dialog.</param>
        /// <param name="mainButtonCaption">The caption of the main button (Example: "Ok").</param>
        /// <param name="parentWindowHandle">A window handle of the window that will be the parent of the dialog. Pass IntPtr.Zero if no parent window is used.</param>
        /// <param name="raiseEvent">True if the event should be raised; otherwise, False.</param>
        [DispId(13)]
        void ShowMultipleSelectionDialog2(string cabinetToNavigateId, IIntegerCollection notSelectableContainers, IStringCollection filterByCabinets,
           bool getCabinetProfileAttributes = false, string title = "Select locations", string mainButtonCaption = "Ok", object parentWindowHandle = null, bool hideCollabSpaces = false, bool raiseEvent = true);

        /// <summary>
        /// Returns a result of the multiple selectioin dialog by value.
        /// </summary>
        /// <returns>The multiple selection dialog result.</returns>
        [DispId(14)]
        IMultipleSelectionDialogResult CheckMultipleSelectionDialogResult2();

        /// <summary>
        /// Shows a container selection dialog that can be configured for use as a file save, copy, or move dialog and optionally raises the <see cref="IContainersDialogEvents4.ExtendedContainerSelection2ResultEvent"/> event when a container is selected.
        /// </summary>
        /// <param name="dialogTitle">The title of the dialog.</param>
        /// <param name="selectButtonCaption">The caption of the select button.</param>
        /// <param name="cabinetId">The ID of the starting cabinet. If omitted, the dialog will start at the user's personal cabinet.</param>
        /// <param name="attributes">Profile attributes to validate before selecting a container.</param>
        /// <param name="allowCabinetSelection">False if the user should not have the ability to navigation among the cabinets, otherwise, True (default).</param>
        /// <param name="showFileNameEditor">True if the dialog should display a 'name' filed, otherwise, False (default).</param>
        /// <param name="initialFileName">The initial name for a new or copied file.</param>
        /// <param name="initialNavigationPath">A '|'-delimited string representing a navigation path to expect in the dialog when it opens. If the value is Null, the dialog will show containers at the root level of the selected cabinet.</param>
        /// <param name="showProfileAttributes">False if profile attributes should be hidden; otherwise, True (default).</param>
        /// <param name="parentWindowHandle">A window handle of the window that will be the parent of the dialog. Pass IntPtr.Zero if no parent window is used.</param>
        /// <param name="raiseEvent">True if the event should be raised; otherwise, False.</param>
        [DispId(15)]
        void ShowExtendedContainerSelectionDialog2(
            string dialogTitle,
            string selectButtonCaption,
            string cabinetId = null,
            IProfileAttributesCollection attributes = null,
            bool allowCabinetSelection = true,
            bool showFileNameEditor = false,
            string initialFileName = null,
            string initialNavigationPath = null,
            bool showProfileAttributes = true,
            object parentWindowHandle = null,
            bool hideCollabSpaces = false,
            bool raiseEvent = true);

        /// <summary>
        /// Returns the result of the Container Selection dialog with file editor by value. 
        /// When value FileSaveResult == 1 (OK), it has the infomation (EditedFileName, FileAttributes, FileExtension and FileSize) about the file name chosen by the user.
        /// When value FileSaveResult == 2 (OverwriteConfirmed), the infomation (EditedFileName, FileAttributes, FileExtension and FileSize) represents the file being overwritten.
        /// When value FileSaveResult contains other value, the infomation will be empty.
        /// </summary>
        /// <returns>A result of the Container Selection dialog.</returns>
        [DispId(16)]
        IExtendedContainerSelectionResult CheckExtendedContainerSelectionDialogResult2();
    }
}
