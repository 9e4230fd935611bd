/*
 * Extends the first save interface without disturbing it: DispIds 1 to 3 keep the same members and
 * signatures, and DispIds 4 and 5 add ShowSaveDialog with its own result check.
 */
using ZentaNor.Client.COM.Helpers;
using ZentaNor.Client.COM.Interfaces;
using System;
using System.Runtime.InteropServices;

namespace ZentaNor.Client.COM.Interfaces
{
    [ComVisible(true)]
    [Guid("095A08D4-4AA3-4B2A-AE6A-D0CBF946E8DB")]
    [InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    public interface IDocumentSaveDialog2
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
        /// A separate method from CheckResult, though both return ISaveResult.
        /// </summary>
        [DispId(4)]
        ISaveResult CheckShowSaveDialogResult();

        /// <summary>
        /// Compared with SaveAs, this drops checkin and useCustomSaveTargetSelectedLogic, names the
        /// description versionDescription, and adds showAllFiles before the window handle.
        /// </summary>
        [DispId(5)]
        void ShowSaveDialog(string fullFilePath, string supportedExtensions, string selectedExtension, string initialNavigationPath = null,
            string cabinetId = null, IProfileAttributesCollection attributes = null, string documentName = null, bool makeOfficial = true,
            string versionDescription = "", bool showAllFiles = false, object parentWindowHandle = null, bool showBrowseLocal = false, bool raiseEvent = true);
    }
}
