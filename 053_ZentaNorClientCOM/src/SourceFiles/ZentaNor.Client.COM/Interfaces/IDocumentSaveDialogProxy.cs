/*
 * Declares the managed counterpart of the first save dialog. It has the same SaveAs and
 * CheckResult, plus C# events for the save outcome and for the chosen target, and it carries no
 * COM attributes, Guid or DispIds.
 */
using ZentaNor.Client.COM.Helpers;
using ZentaNor.Client.COM.Interfaces;
using System;
using System.Runtime.Remoting.Messaging;

namespace ZentaNor.Client.COM.Interfaces
{
    public interface IDocumentSaveDialogProxy
    {
        /// <summary>
        /// Raised when the user has completed the save functionality
        /// </summary>
        event SaveResultEventHandler SaveAsResultEvent;

        /// <summary>
        /// Raised when the user has selected the location to save a file
        /// </summary>
        event SaveTargetSelectedEventHandler SaveTargetSelectedEvent;

        void SetAuthorizationContext(IAuthorizationContext context);

        ISaveResult CheckResult();

        /// <summary>
        /// Keeps the parameter order of the COM SaveAs, but the window handle is a nullable IntPtr
        /// instead of an object; journal labels are fixed strings, so renaming a parameter does not
        /// change its label.
        /// </summary>
        [JournalMethod]
        void SaveAs([JournalParameter(Name = "file")]string fullFilePath, [JournalParameter(Name = "file types")]string supportedExtensions, 
            string selectedExtension, [JournalParameter(Name = "navigation path")]string initialNavigationPath = null, [JournalParameter(Name = "cabinet")]string cabinetId = null, 
            IProfileAttributesCollection attributes = null, string documentName = null, bool checkin = false, bool makeOfficial = true, 
            string descr = "", [JournalParameter(Name = "parent window")]IntPtr? parentWindowHandle = null, bool useCustomSaveTargetSelectedLogic = false,
            bool showBrowseLocal = false, bool raiseEvent = true);
    }
}
