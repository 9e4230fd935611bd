/*
 * Excel handler that the Office manager routes to. CreateMsApplication hands out one shared
 * application info under a lock and counts each caller; ReleaseMsApplication lowers that count and
 * releases the COM object and clears the cache once it reaches zero. OpenDocument and
 * ActivateDocument cast the stored COM object to an Excel Application. Each COM object they touch
 * goes into a list that a finally block releases, whether the call succeeds or throws. Callers are
 * expected to create first, then open or activate, then close and release.
 */
using System;
using System.Collections.Generic;
using Microsoft.Office.Interop.Excel;
using ZentaNor.Client.Common.Contracts;
using ZentaNor.Client.Common.Contracts.Enums;
using ZentaNor.Client.Common.Contracts.Infrastructure;
using ZentaNor.Client.Common.Contracts.Infrastructure.ObtainDocument;
using ZentaNor.Client.Common.Contracts.Interfaces;
using ZentaNor.Client.Common.Infrastructure;
using FileNameNormalization = ZentaNor.Client.Common.Contracts.Infrastructure.FileNameNormalization;

namespace ZentaNor.Client.BusinessLogic.MsOffice
{
    public class ExcelApplicationOperationsWrapper : BaseMsOfficeApplicationOperationsWrapper, IMsOfficeApplicationOperationsWrapper
    {
        /// <summary>
        /// Read both in the constructor, to build the extension list, and in
        /// CreateExcelApplication, which returns null when starting Excel is disabled.
        /// </summary>
        private readonly IOpenDocumentsSettings openDocumentsSettings;
        /// <summary>
        /// Cached info shared by every caller of CreateMsApplication. It is set on the first
        /// successful create and cleared when the last holder releases it.
        /// </summary>
        private MsOfficeApplicationInfo activeMsOfficeApplicationObject;
        /// <summary>
        /// Guards both creation and release, so the cache and its count always change together.
        /// </summary>
        private object comObjectCreationLocker = new object();

        public MsOfficeApplication MsOfficeApplication { get; } = MsOfficeApplication.Excel;

        public ExcelApplicationOperationsWrapper(
            IExceptionLogger exceptionLogger,
            IMarshalWrapper marshalWrapper,
            IOpenDocumentsSettings openDocumentsSettings
        ) : base(exceptionLogger, marshalWrapper)
        {
            this.openDocumentsSettings = openDocumentsSettings;

            // When StartExcelBeforeDownload is off the list is empty. The manager's extension
            // lookup then never picks this wrapper, so no Excel instance is created for downloads.
            ExtensionsForHandling = openDocumentsSettings.StartExcelBeforeDownload ? new List<string>
            {
                "xl*",  // for any application extension difined in Excel (xla, xlsx, xlsm, etc.)
                "xlsx", "xlsm", "xlsb", "xlam", "xltx", "xltm", "xls", "xlt", "xla", "xlm", "xlv", "odc", "uxdc", "ods", "csv", "prn", "dif", "slk",
            } : new List<string>();
        }

        protected override string[] ProcessName
        {
            get
            {
                return new string[] { "EXCEL", "EXCEL.EXE" };
            }
        }

        public List<string> ExtensionsForHandling { get; }

        /// <summary>
        /// Example: two callers in a row get the same info with a count of 2. The first
        /// ReleaseMsApplication drops it to 1, and the second drops it to 0 and frees the COM
        /// object. If GetMsApplication returns null, no count is kept and null is returned, so the
        /// next call tries again.
        /// </summary>
        public MsOfficeApplicationInfo CreateMsApplication()
        {
            lock (comObjectCreationLocker)
            {
                if (activeMsOfficeApplicationObject == null)
                {
                    activeMsOfficeApplicationObject = GetMsApplication("Excel.Application", MsOfficeApplication, CreateExcelApplication);
                }

                if (activeMsOfficeApplicationObject != null)
                {
                    activeMsOfficeApplicationObject.ActiveObtainingProcessesCount++;
                }

                return activeMsOfficeApplicationObject;
            }
        }

        /// <summary>
        /// Returns false without touching Excel when the stored object is not an Excel Application.
        /// Exceptions from opening still pass through to the caller, but only after the collected
        /// COM objects are released.
        /// </summary>
        public bool OpenDocument(MsOfficeApplicationInfo msOfficeApplicationInfo, bool shouldOpenReadOnly, string fileName)
        {

            var objectToDispose = new List<object>();

            try
            {
                var excelApplication = msOfficeApplicationInfo.MsOfficeApplicationComObject as Application;

                if (excelApplication != null)
                {
                    return OpenDocumentInExcelApplication(excelApplication, shouldOpenReadOnly, fileName, objectToDispose);
                }
            }
            finally
            {
                MarshalWrapper.ReleaseComObjects(objectToDispose, true);
            }

            return false;
        }

        public bool ActivateDocument(MsOfficeApplicationInfo msOfficeApplicationInfo, string fileName)
        {

            var objectToDispose = new List<object>();

            try
            {
                var excelApplication = msOfficeApplicationInfo.MsOfficeApplicationComObject as Application;

                if (excelApplication != null)
                {
                    // Looks for an already open workbook first and opens the file read-write only
                    // if none matches. Both steps add to the same release list.
                    return ActivateDocumentInExcelApplication(excelApplication, fileName, objectToDispose)
                        || OpenDocumentInExcelApplication(excelApplication, false, fileName, objectToDispose);
                }
            }
            finally
            {
                MarshalWrapper.ReleaseComObjects(objectToDispose, true);
            }

            return false;
        }

        /// <summary>
        /// Quits only when Excel is hidden and holds no workbooks. An instance the user can see, or
        /// one with other workbooks open, is left running.
        /// </summary>
        public void CloseMsOfficeApplication(MsOfficeApplicationInfo msOfficeApplicationInfo)
        {
            var objectToDispose = new List<object>();

            try
            {
                var excelApplication = msOfficeApplicationInfo.MsOfficeApplicationComObject as Application;
                if (excelApplication != null)
                {
                    var workbooks = excelApplication.Workbooks;
                    objectToDispose.Add(workbooks);

                    if (excelApplication.Visible == false && workbooks.Count == 0)
                    {
                        excelApplication.Quit();
                    }
                }
            }
            finally
            {
                MarshalWrapper.ReleaseComObjects(objectToDispose, true);
            }
        }

        public void ReleaseMsApplication(MsOfficeApplicationInfo msOfficeApplicationInfo)
        {
            lock (comObjectCreationLocker)
            {
                // A count of zero or below triggers release. The finally block clears the cache
                // even if the release throws, so the next CreateMsApplication builds a new
                // instance.
                msOfficeApplicationInfo.ActiveObtainingProcessesCount--;

                if (msOfficeApplicationInfo.ActiveObtainingProcessesCount <= 0)
                {
                    try
                    {
                        MarshalWrapper.ReleaseComObject(msOfficeApplicationInfo.MsOfficeApplicationComObject);
                    }
                    finally
                    {
                        activeMsOfficeApplicationObject = null;
                    }
                }
            }
        }

        /// <summary>
        /// Each enumerated workbook is added to the release list, not just the match. Only the
        /// workbook side is normalized with GetFullPath, so fileName must already be a full path.
        /// The comparison ignores case, and if several workbooks match, the last one wins.
        /// </summary>
        private bool ActivateDocumentInExcelApplication(Application excelApplication, string fileName, List<object> objectToDispose)
        {
            var workbooks = excelApplication.Workbooks;        // get link to FOR release
            objectToDispose.Add(workbooks); //for release

            var workBookEnumerator = workbooks.GetEnumerator();
            Workbook workbookToActivate = null;

            while (workBookEnumerator.MoveNext())
            {
                var workbook = (Workbook)workBookEnumerator.Current;
                objectToDispose.Add(workbook);

                if (FileNameNormalization.GetFullPath(workbook.FullName).Equals(fileName, StringComparison.OrdinalIgnoreCase))
                {
                    workbookToActivate = workbook;
                }
            }

            // True is returned for any match, even one with no window to bring forward.
            if (workbookToActivate != null)
            {
                var windows = workbookToActivate.Windows;

                objectToDispose.Add(windows);

                if (windows.Count > 0)
                {
                    // Excel collections are 1-based, so index 1 is the first window.
                    var window = windows[1];

                    objectToDispose.Add(window);

                    if (window.WindowState == XlWindowState.xlMinimized)
                    {
                        window.WindowState = XlWindowState.xlNormal;
                    }

                    ActivateWorkbook(workbookToActivate, objectToDispose, window);
                }

                return true;
            }

            return false;
        }

        private bool OpenDocumentInExcelApplication(Application excelApplication, bool shouldOpenReadOnly, string fileName, List<object> objectToDispose)
        {
            // An instance created hidden by CreateExcelApplication is maximized and shown here
            // before the workbook opens.
            if (!excelApplication.Visible)
            {
                excelApplication.WindowState = XlWindowState.xlMaximized;

                excelApplication.Visible = true;
            }

            var workbooks = excelApplication.Workbooks;        // get link to FOR release
            objectToDispose.Add(workbooks); //for release

            // Only the file name and the read-only flag are given. Type.Missing leaves every other
            // optional Open argument at its default.
            var workbook = workbooks.Open(fileName, Type.Missing, shouldOpenReadOnly, Type.Missing, Type.Missing, Type.Missing,
                Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing);
            objectToDispose.Add(workbook);

            ActivateWorkbook(workbook, objectToDispose);

            return true;
        }

        /// <summary>
        /// The new instance starts hidden and becomes visible only when a document is opened in it.
        /// </summary>
        private Application CreateExcelApplication()
        {
            if (!openDocumentsSettings.StartExcelBeforeDownload)
            {
                return null;
            }

            var excelApplication = (Application)Activator.CreateInstance(
                Type.GetTypeFromCLSID(new Guid("00024500-0000-0000-C000-000000000046")));
            excelApplication.Visible = false;

            return excelApplication;
        }

        /// <summary>
        /// Without a given window, the workbook's first window is used. A minimized window is
        /// restored, brought to the foreground through its native handle, and then the workbook is
        /// activated. Any error is logged and swallowed, so a failed activation does not turn a
        /// successful open into a failure.
        /// </summary>
        private void ActivateWorkbook(Workbook workbook, List<object> objectToDispose, Window windowForActivation = null)
        {
            try
            {
                if (windowForActivation == null)
                {
                    var workbooks = workbook?.Windows;
                    objectToDispose.Add(workbooks);
                    windowForActivation = workbooks?.Count > 0 ? workbooks[1] : null;
                    objectToDispose.Add(windowForActivation);
                }

                if (windowForActivation != null && windowForActivation.WindowState == XlWindowState.xlMinimized)
                {
                    windowForActivation.WindowState = XlWindowState.xlNormal;
                }

                windowForActivation.NullCheck(window => NativeMethods.SetForegroundWindow(new IntPtr(window.Hwnd)));

                workbook?.Activate();
            }
            catch (Exception exc)
            {
                ExceptionLogger.Log(exc, true, false);
            }
        }
    }
}
