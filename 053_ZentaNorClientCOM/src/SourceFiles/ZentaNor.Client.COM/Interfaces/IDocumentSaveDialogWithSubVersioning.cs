/*
 * Declares a late-bound save dialog interface that adds an isSubVersion flag to SaveAs,
 * ShowSaveDialog and ShowSaveDialogSynchronously. It returns ISaveWithSubVersioningResult wherever
 * the plain save interfaces return ISaveResult, while DispIds 1 to 6 name the same methods as in
 * the third save interface.
 */
using ZentaNor.Client.COM.Helpers;
using ZentaNor.Client.COM.Interfaces;
using System;
using System.Runtime.InteropServices;

namespace ZentaNor.Client.COM.Interfaces
{
    [ComVisible(true)]
    [Guid("10AAC99B-650A-4E4D-8250-E2374A81E332")]
    [InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    public interface IDocumentSaveDialogWithSubVersioning
    {
        [DispId(1)]
        void SetAuthorizationContext(IAuthorizationContext context);

        [DispId(2)]
        ISaveWithSubVersioningResult CheckResult();

        /// <summary>
        /// isSubVersion sits between makeOfficial and descr, so every later positional argument
        /// shifts by one: descr is the tenth argument of the plain SaveAs but the eleventh here,
        /// and argument lists copied from the plain interface will not line up.
        /// </summary>
        [DispId(3)]
        void SaveAs(string fullFilePath, string supportedExtensions, string selectedExtension, string initialNavigationPath = null,
            string cabinetId = null, IProfileAttributesCollection attributes = null, string documentName = null, bool checkin = false,
            bool makeOfficial = true, bool isSubVersion = false, string descr = "", object parentWindowHandle = null, bool useCustomSaveTargetSelectedLogic = false,
            bool showBrowseLocal = false, bool raiseEvent = true);

        [DispId(4)]
        ISaveWithSubVersioningResult CheckShowSaveDialogResult();

        /// <summary>
        /// isSubVersion is inserted after makeOfficial, which moves versionDescription from the
        /// ninth position to the tenth; the remaining parameters keep the order of the plain
        /// ShowSaveDialog.
        /// </summary>
        [DispId(5)]
        void ShowSaveDialog(string fullFilePath, string supportedExtensions, string selectedExtension, string initialNavigationPath = null,
            string cabinetId = null, IProfileAttributesCollection attributes = null, string documentName = null, bool makeOfficial = true,
            bool isSubVersion = false, string versionDescription = "", bool showAllFiles = false, object parentWindowHandle = null, bool showBrowseLocal = false, bool raiseEvent = true);

        [DispId(6)]
        ISaveWithSubVersioningResult ShowSaveDialogSynchronously(string fullFilePath, string supportedExtensions, string selectedExtension, string initialNavigationPath = null,
            string cabinetId = null, IProfileAttributesCollection attributes = null, string documentName = null, bool makeOfficial = true, bool isSubVersion = false,
            string versionDescription = "", bool showAllFiles = false, object parentWindowHandle = null, bool showBrowseLocal = false);
    }
}
