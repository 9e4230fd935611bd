/*
 * COM-visible facade that forwards every method call and event subscription to an injected
 * IRenviDexAddInUtilitiesImpl4. Its events are offered to COM clients as connection points of
 * IAddInEvents3. The add and remove accessors hand each handler straight to the implementation, so
 * the facade keeps no handler list of its own. Subscriptions live on the implementation object,
 * which is also what raises the events.
 */
using System.Runtime.InteropServices;
using ZentaNor.Client.COM.Interfaces;
using ZentaNor.Client.COM.Models;

namespace ZentaNor.Client.COM.Infrastructure
{
    [ComVisible(true)]
    [ComSourceInterfaces(typeof(IAddInEvents3))]
    [ClassInterface(ClassInterfaceType.None)]
    public class RenviDexAddInUtilities4 : IRenviDexAddInUtilities4
    {
        /// <summary>
        /// Set once in the constructor; every member below delegates to it.
        /// </summary>
        private readonly IRenviDexAddInUtilitiesImpl4 impl;

        public RenviDexAddInUtilities4(IRenviDexAddInUtilitiesImpl4 impl)
        {
            this.impl = impl;
        }

        /// <summary>
        /// Adding a handler here adds it to the implementation's event. Removing a handler must
        /// pass the same delegate, or nothing is removed.
        /// </summary>
        public event NdAfterSaveEventHandler NdAfterSaveEvent { add { impl.NdAfterSaveEvent += value; } remove { impl.NdAfterSaveEvent -= value; } }

        public event NdBeforeSaveEventHandler NdBeforeSaveEvent { add { impl.NdBeforeSaveEvent += value; } remove { impl.NdBeforeSaveEvent -= value; } }

        public event NdSaveDialogResultEventHandler NdSaveDialogResultEvent { add { impl.NdSaveDialogResultEvent += value; } remove { impl.NdSaveDialogResultEvent -= value; } }

        public event NdDocumentReadyEventHandler NdDocumentReadyEvent { add { impl.NdDocumentReadyEvent += value; } remove { impl.NdDocumentReadyEvent -= value; } }

        public event NdEditProfileResultEventHandler NdEditProfileResultEvent { add { impl.NdEditProfileResultEvent += value; } remove { impl.NdEditProfileResultEvent -= value; } }

        public event NdEditProfileEventHandler NdEditProfileEvent { add { impl.NdEditProfileEvent += value; } remove { impl.NdEditProfileEvent -= value; } }

        public void ShowOpenDialog(bool showBrowseLocal = true) => impl.ShowOpenDialog(showBrowseLocal);

        /// <summary>
        /// All ten arguments are passed through unchanged and in order. When a caller leaves them
        /// out, the defaults apply: no cabinet, attributes or file name, no forced Save As,
        /// official version, and local browsing shown.
        /// </summary>
        public void ShowSaveDialog(string cabinet = null, NdProfileAttributesCollection attributes = null, string fileName = null, string containerId = null, string containerExtension = null, string path = null, bool forceShowSaveAsDialog = false, string documentId = null, bool isOfficialVersion = true, bool showBrowseLocal = true)
            => impl.ShowSaveDialog(cabinet, attributes, fileName, containerId, containerExtension, path, forceShowSaveAsDialog, documentId, isOfficialVersion, showBrowseLocal);

        public void OpenDocument(string docId, string docVersion = null) => impl.OpenDocument(docId, docVersion);

        public NdDocumentInfo GetDocumentInfo(string filePath) => impl.GetDocumentInfo(filePath);
    }
}
