using System.Runtime.InteropServices;
using ZentaNor.Client.COM.Models;

namespace ZentaNor.Client.COM.Interfaces
{
    /// <summary>
    /// Interface that represents a helper class to show save and open dialogs.
    /// </summary>
    [
        ComVisible(true),
        Guid("17F8EB1A-4AFC-4E1F-9568-7143EFA6F827")
    ]
    public interface IRenviDexAddInUtilities4
    {
        /// <summary>
        /// Opens the dialog to choose a document to open.
        /// </summary>
        /// <param name="showBrowseLocal">Email specific setting to show the openLocal dialog option or not</param>
        [DispId(1)]
        void ShowOpenDialog(bool showBrowseLocal = true);

        /// <summary>
        /// Opens the dialog to pick a location where to save the currently open document.
        /// </summary>
        /// <param name="cabinet">Preselect certain cabinet when showing up.</param>
        /// <param name="attributes">The attributes.</param>
        /// <param name="fileName">Name of the file.</param>
        /// <param name="containerId">When < see langword = "null" /> or empty, we are saving to the root folder.
        /// This can be useful if you are searching within a certain folder.
        /// </param>
        /// <param name="containerExtension">The container extension.</param>
        /// <param name="path">Path of a specific folder.</param>
        /// <param name="forceShowSaveAsDialog">Force the show of the save as dialog.</param>
        /// <param name="documentId">The document id.</param>
        /// <param name="isOfficialVersion">Whether the document is an official version.</param>
        /// <param name="showBrowseLocal">Email specific parameter to set if save to local option will be shown or not</param>
        [DispId(2)]
        void ShowSaveDialog(string cabinet = null, NdProfileAttributesCollection attributes = null, string fileName = null, string containerId = null, string containerExtension = null, string path = null, bool forceShowSaveAsDialog = false, string documentId = null, bool isOfficialVersion = true, bool showBrowseLocal = true);

        /// <summary>
        /// Opens a specific document.
        /// </summary>
        /// <param name="docId">The document id.</param>
        /// <param name="docVersion">The document version.</param>
        [DispId(3)]
        void OpenDocument(string docId, string docVersion = null);


        /// <summary>
        /// Gets a specific document document information.
        /// </summary>
        /// <param name="filePath">The document file path.</param>
        /// <returns>NdDocumentInfo</returns>
        [DispId(4)]
        NdDocumentInfo GetDocumentInfo(string filePath);
    }
}
