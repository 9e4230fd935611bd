/*
 * Declares the managed counterpart for ShowSaveDialog alone, with its result check and its
 * completion event; SaveAs and its events are not part of this interface.
 */
using ZentaNor.Client.COM.Helpers;
using ZentaNor.Client.COM.Interfaces;
using System;
using System.Runtime.Remoting.Messaging;

namespace ZentaNor.Client.COM.Interfaces
{
    public interface IDocumentSaveDialogProxy2
    {
        /// <summary>
        /// Raised when the user has completed the <see cref="ShowSaveDialog"/> operations, <see cref="SaveresultEvent"/> will not be raised
        /// </summary>
        event SaveResultEventHandler ShowSaveDialogResultEvent;

        void SetAuthorizationContext(IAuthorizationContext context);

        /// <summary>
        /// A separate method from CheckResult on the first proxy, though both return ISaveResult.
        /// </summary>
        ISaveResult CheckShowSaveDialogResult();

        /// <summary>
        /// Matches the COM ShowSaveDialog parameter for parameter, with parentWindowHandle typed as
        /// a nullable IntPtr; selectedExtension and attributes carry no journal label.
        /// </summary>
        [JournalMethod]
        void ShowSaveDialog([JournalParameter(Name = "file")]string fullFilePath, [JournalParameter(Name = "file types")]string supportedExtensions, 
            string selectedExtension, [JournalParameter(Name = "navigation path")]string initialNavigationPath = null, [JournalParameter(Name = "cabinet")]string cabinetId = null, 
            IProfileAttributesCollection attributes = null, string documentName = null, bool makeOfficial = true, string versionDescription = "",
            bool showAllFiles = false, [JournalParameter(Name = "parent window")]IntPtr? parentWindowHandle = null, bool showBrowseLocal = false, bool raiseEvent = true);
    }
}
