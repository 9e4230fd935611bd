/*
 * Declares the third save dialog interface, repeating DispIds 1 to 5 of the second one unchanged
 * and adding a sixth member, ShowSaveDialogSynchronously, which hands back its ISaveResult as the
 * return value instead of through a separate check call.
 */
using ZentaNor.Client.COM.Helpers;
using ZentaNor.Client.COM.Interfaces;
using System;
using System.Runtime.InteropServices;

namespace ZentaNor.Client.COM.Interfaces
{
    [ComVisible(true)]
    [Guid("5D32C431-CE67-4823-ACF1-1042D2E46883")]
    [InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    public interface IDocumentSaveDialog3
    {
        [DispId(1)]
        void SetAuthorizationContext(IAuthorizationContext context);

        [DispId(2)]
        ISaveResult CheckResult();

        [DispId(3)]
        void SaveAs(string fullFilePath, string supportedExtensions, string selectedExtension, string initialNavigationPath = null,
            string cabinetId = null, IProfileAttributesCollection attributes = null, string documentName = null, bool checkin = false,
            bool makeOfficial = true, string descr = "", object parentWindowHandle = null, bool useCustomSaveTargetSelectedLogic = false,
            bool showBrowseLocal = false, bool raiseEvent = true);

        /// <summary>
        /// ShowSaveDialog returns void, so its outcome has to be read here or taken from the
        /// ShowSaveDialogResultEvent callback; DispId 6 returns it directly.
        /// </summary>
        [DispId(4)]
        ISaveResult CheckShowSaveDialogResult();

        [DispId(5)]
        void ShowSaveDialog(string fullFilePath, string supportedExtensions, string selectedExtension, string initialNavigationPath = null,
            string cabinetId = null, IProfileAttributesCollection attributes = null, string documentName = null, bool makeOfficial = true,
            string versionDescription = "", bool showAllFiles = false, object parentWindowHandle = null, bool showBrowseLocal = false, bool raiseEvent = true);

        /// <summary>
        /// Takes the same arguments in the same order as ShowSaveDialog except raiseEvent, which is
        /// absent because the ISaveResult is the return value and the call cannot return before
        /// that result exists.
        /// </summary>
        [DispId(6)]
        ISaveResult ShowSaveDialogSynchronously(string fullFilePath, string supportedExtensions, string selectedExtension, string initialNavigationPath = null,
            string cabinetId = null, IProfileAttributesCollection attributes = null, string documentName = null, bool makeOfficial = true,
            string versionDescription = "", bool showAllFiles = false, object parentWindowHandle = null, bool showBrowseLocal = false);
    }
}
