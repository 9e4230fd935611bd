/*
 * Contract for a read-only PDF open dialog whose settings are all optional. Opening returns
 * nothing, so results come from a separate call returning an IOpenResultsCollection.
 */
using ZentaNor.Client.COM.Interfaces;
using ZentaNor.Client.Presentation.Interfaces;
using ZentaNor.Rest.Contracts.Models;
using System;
using ZentaNor.Client.Common.Contracts.Models;

namespace ZentaNor.NdClickClient.ChromeExtension.Interfaces
{
    public interface IDocumentOpenDialogWrapper
    {
        /// <summary>
        /// The defaults are null strings and handle, false flags, and raiseEvent true.
        /// </summary>
        void OpenReadOnlyPdf(
            string navigationPath = null,
            string dialogTitle = null,
            string fileTypes = null,
            bool showBrowseLocal = false,
            bool allowMultiSelection = false,
            bool raiseEvent = true,
            bool doNotShowActivity = false,
            IntPtr? parentWindowHandle = null);

        IOpenResultsCollection CheckOpenReadOnlyPdfResult();
    }
}
