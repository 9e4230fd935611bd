using ZentaNor.Client.COM.Models;

namespace ZentaNor.Client.COM.Interfaces
{
    /// <summary>
    /// Interface that represents a helper class to show save and open dialogs.
    /// </summary>
    public interface IRenviDexAddInUtilitiesImpl
    {
        /// <summary>
        /// Opens the dialog to choose a document to open.
        /// </summary>
        /// <param name="showBrowseLocal">Email specific setting to show the openLocal dialog option or not</param>
        void ShowOpenDialog(bool showBrowseLocal = true);

        /// <summary>
        /// Opens the dialog to pick a location where to save the currently open document.
        /// </summary>
        /// <param name="cabinet">Preselect certain cabinet when showing up.</param>
        /// <param name="attributes">The attributes.</param>
        /// <param name="fileName">Name of the file.</param>
        /// <param name="containerId">When <see langword="null"/> or empty, we are saving to the root folder.
        /// This can be useful if you are searching within a certain folder.
        /// </param>
        /// <param name="containerExtension">The container extension.</param>
        /// <param name="path">Path of a specific folder.</param>
        /// <param name="forceShowSaveAsDialog">Force the show of the save as dialog.</param>
        /// <param name="documentId">The document id.</param>
        /// <param name="isOfficialVersion">Whether the document is an official version.</param>
        /// <param name="showBrowseLocal">Email specific parameter to set if save to local option will be shown or not</param>
        void ShowSaveDialog(string cabinet = null, NdProfileAttributesCollection attributes = null, string fileName = null, string containerId = null, string containerExtension = null, string path = null, bool forceShowSaveAsDialog = false, string documentId = null, bool isOfficialVersion = true, bool showBrowseLocal = true);

        /// <summary>
        /// Opens a specific document.
        /// </summary>
        /// <param name="docId">The document id.</param>
        /// <param name="docVersion">The document version.</param>
        void OpenDocument(string docId, string docVersion = null);

        /// <summary>
        /// Occurs after Nd save operation is completed.
        /// </summary>	
        event NdAfterSaveEventHandler NdAfterSaveEvent;

        /// <summary>
        /// Occurs before Nd save operation is launched.
        /// </summary>
        event NdBeforeSaveEventHandler NdBeforeSaveEvent;
        
        /// <summary>
        /// Occurs after Nd save as dialog operation is completed.
        /// </summary>	
        event NdSaveDialogResultEventHandler NdSaveDialogResultEvent;

        /// <summary>
        /// Occurs after Nd document opening is completed and the document is available locally to an add in.
        /// </summary>
        event NdDocumentReadyEventHandler NdDocumentReadyEvent;

        /// <summary>
        /// Occurs after Nd edit profile operation is completed.
        /// </summary>	
        event NdEditProfileResultEventHandler NdEditProfileResultEvent;

        /// <summary>
        /// Occurs before Nd edit profile is launched.
        /// </summary>
        event NdEditProfileEventHandler NdEditProfileEvent;
    }

    /// <summary>
    /// Interface that represents a helper class to show save and open dialogs.
    /// </summary>
    public interface IRenviDexAddInUtilitiesImpl4 : IRenviDexAddInUtilitiesImpl
    {
        /// <summary>
        /// Gets a specific document document information.
        /// </summary>
        /// <param name="filePath">The document file path.</param>
        /// <returns>NdDocumentInfo</returns>
        NdDocumentInfo GetDocumentInfo(string filePath);
    }


    /// <summary>
    /// Interface that represents a helper class to show save and open dialogs.
    /// </summary>
    public interface IRenviDexAddInUtilitiesImpl5 : IRenviDexAddInUtilitiesImpl4
    {
        /// <summary>
        /// Occurs after Nd open dialog before it's shown.
        /// </summary>
        event NdBeforeBrowseEventHandler NdBeforeBrowseEvent;
    }

    /// <summary>
    /// Interface that represents a helper class to show save and open dialogs.
    /// </summary>
    public interface IRenviDexAddInUtilitiesImpl6 : IRenviDexAddInUtilitiesImpl5
    {
        /// <summary>
        /// Occurs after Nd unsaved Changes dialog.
        /// </summary>
        event NdUnsavedChangesResultEventHandler NdUnsavedChangesResultEvent;
    }
}
