/*
 * Declares the managed counterpart of the sub-versioning save dialog. It combines in one interface
 * what the plain save proxies split across three: SaveAs with CheckResult, ShowSaveDialog with
 * CheckShowSaveDialogResult, and ShowSaveDialogSynchronously. It also declares C# events for both
 * save outcomes and for the chosen target, and it takes window handles as a nullable IntPtr.
 */
using ZentaNor.Client.COM.Helpers;
using ZentaNor.Client.COM.Interfaces;
using System;
using System.Runtime.Remoting.Messaging;

namespace ZentaNor.Client.COM.Interfaces
{
    public interface IDocumentSaveDialogWithSubVersioningProxy
    {
        /// <summary>
        /// Raised when the user has completed the save functionality
        /// </summary>
        event SaveWithSubVersioningResultEventHandler SaveAsResultEvent;

        /// <summary>
        /// Raised when the user has selected the location to save a file
        /// </summary>
        event SaveTargetSelectedEventHandler SaveTargetSelectedEvent;

        /// <summary>
        /// Raised when the user has completed the <see cref="ShowSaveDialog"/> operations, <see cref="SaveresultEvent"/> will not be raised
        /// </summary>
        event SaveWithSubVersioningResultEventHandler ShowSaveDialogResultEvent;

        void SetAuthorizationContext(IAuthorizationContext context);

        /// <summary>
        /// A separate method from CheckShowSaveDialogResult below, though both return
        /// ISaveWithSubVersioningResult.
        /// </summary>
        ISaveWithSubVersioningResult CheckResult();

        /// <summary>
        /// isSubVersion follows makeOfficial as in the COM interface, so positions line up with
        /// that interface apart from the handle type; isSubVersion carries no journal label.
        /// </summary>
        [JournalMethod]
        void SaveAs([JournalParameter(Name = "file")]string fullFilePath, [JournalParameter(Name = "file types")]string supportedExtensions, 
            string selectedExtension, [JournalParameter(Name = "navigation path")]string initialNavigationPath = null, [JournalParameter(Name = "cabinet")]string cabinetId = null, 
            IProfileAttributesCollection attributes = null, string documentName = null, bool checkin = false, bool makeOfficial = true, bool isSubVersion = false,
            string descr = "", [JournalParameter(Name = "parent window")]IntPtr? parentWindowHandle = null, bool useCustomSaveTargetSelectedLogic = false,
            bool showBrowseLocal = false, bool raiseEvent = true);

        ISaveWithSubVersioningResult CheckShowSaveDialogResult();

        /// <summary>
        /// Differs from SaveAs by omitting checkin and useCustomSaveTargetSelectedLogic and by
        /// adding showAllFiles, and raiseEvent stays last.
        /// </summary>
        [JournalMethod]
        void ShowSaveDialog([JournalParameter(Name = "file")]string fullFilePath, [JournalParameter(Name = "file types")]string supportedExtensions, 
            string selectedExtension, [JournalParameter(Name = "navigation path")]string initialNavigationPath = null, [JournalParameter(Name = "cabinet")]string cabinetId = null,
            IProfileAttributesCollection attributes = null, string documentName = null, bool makeOfficial = true, bool isSubVersion = false, string versionDescription = "",
            bool showAllFiles = false, [JournalParameter(Name = "parent window")]IntPtr? parentWindowHandle = null, bool showBrowseLocal = false, bool raiseEvent = true);

        /// <summary>
        /// Has the same parameters as ShowSaveDialog without raiseEvent, because the result comes
        /// back as the return value instead.
        /// </summary>
        [JournalMethod]
        ISaveWithSubVersioningResult ShowSaveDialogSynchronously([JournalParameter(Name = "file")] string fullFilePath, [JournalParameter(Name = "file types")] string supportedExtensions,
            string selectedExtension, [JournalParameter(Name = "navigation path")] string initialNavigationPath = null, [JournalParameter(Name = "cabinet")] string cabinetId = null,
            IProfileAttributesCollection attributes = null, string documentName = null, bool makeOfficial = true, bool isSubVersion = false, string versionDescription = "",
            bool showAllFiles = false, [JournalParameter(Name = "parent window")] IntPtr? parentWindowHandle = null, bool showBrowseLocal = false);
    }
}
