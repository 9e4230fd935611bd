/*
 * Declares the first late-bound COM save dialog interface: a caller sets an authorization context,
 * calls SaveAs, then reads the outcome through CheckResult.
 */
using ZentaNor.Client.COM.Helpers;
using ZentaNor.Client.COM.Interfaces;
using System;
using System.Runtime.InteropServices;

namespace ZentaNor.Client.COM.Interfaces
{
    [ComVisible(true)]
    [Guid("C13D9F31-C507-4D2C-9956-8BD139527F55")]
    [InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    public interface IDocumentSaveDialog
    {
        [DispId(1)]
        void SetAuthorizationContext(IAuthorizationContext context);

        [DispId(2)]
        ISaveResult CheckResult();

        /// <summary>
        /// Positional COM callers depend on this parameter order; the window handle is an untyped
        /// object here, and descr defaults to an empty string.
        /// </summary>
        [DispId(3)]
        void SaveAs(string fullFilePath, string supportedExtensions, string selectedExtension, string initialNavigationPath = null, 
            string cabinetId = null, IProfileAttributesCollection attributes = null, string documentName = null, bool checkin = false, 
            bool makeOfficial = true, string descr = "", object parentWindowHandle = null, bool useCustomSaveTargetSelectedLogic = false,
            bool showBrowseLocal = false, bool raiseEvent = true);
    }
}
