/*
 * Declares the managed counterpart of the synchronous save dialog, which returns its ISaveResult
 * directly and therefore has no event and no result check.
 */
using ZentaNor.Client.COM.Helpers;
using System;
using System.Runtime.Remoting.Messaging;

namespace ZentaNor.Client.COM.Interfaces
{
    public interface IDocumentSaveDialogProxy3
    {
        void SetAuthorizationContext(IAuthorizationContext context);

        /// <summary>
        /// Unlike ShowSaveDialog on the second proxy, this has no raiseEvent parameter; otherwise
        /// its parameters, their order and their journal labels match that method.
        /// </summary>
        [JournalMethod]
        ISaveResult ShowSaveDialogSynchronously([JournalParameter(Name = "file")] string fullFilePath, [JournalParameter(Name = "file types")] string supportedExtensions,
            string selectedExtension, [JournalParameter(Name = "navigation path")] string initialNavigationPath = null, [JournalParameter(Name = "cabinet")] string cabinetId = null,
            IProfileAttributesCollection attributes = null, string documentName = null, bool makeOfficial = true, string versionDescription = "", 
            bool showAllFiles = false, [JournalParameter(Name = "parent window")] IntPtr? parentWindowHandle = null, bool showBrowseLocal = false);
    }
}
