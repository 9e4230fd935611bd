/*
 * Visio handler that the Office manager routes to, written without the shared base class. It holds
 * its own logger and marshal helper. Each CreateMsApplication starts a fresh hidden instance when
 * StartVisioBeforeDownload is on and otherwise builds an info without a COM object. OpenDocument
 * shows Visio, picks one of four document calls by template extension and read-only flag, then
 * brings the window forward, releasing touched COM objects in a finally block. Closing quits
 * unconditionally, and release frees the reference directly.
 */
using System;
using System.Collections.Generic;
using ZentaNor.Client.Common.Contracts;
using ZentaNor.Client.Common.Contracts.Enums;
using ZentaNor.Client.Common.Contracts.Infrastructure;
using ZentaNor.Client.Common.Contracts.Infrastructure.ObtainDocument;
using ZentaNor.Client.Common.Contracts.Interfaces;
using ZentaNor.Client.Common.Infrastructure;
using System.Linq;
using Visio = Microsoft.Office.Interop.Visio;

namespace ZentaNor.Client.BusinessLogic.MsOffice
{
    public class VisioApplicationOperationsWrapper : IMsOfficeApplicationOperationsWrapper
    {
        private readonly IOpenDocumentsSettings openDocumentsSettings;
        private readonly IMarshalWrapper marshalWrapper;
        private readonly IExceptionLogger exceptionLogger;

        public MsOfficeApplication MsOfficeApplication { get; } = MsOfficeApplication.Visio;

        /// <summary>
        /// For these, a writable open creates a new drawing from the template instead of editing
        /// the template file.
        /// </summary>
        private string[] templateExtensions = new string[]
        {
            "vstx",
            "vstm",
            "vst"
        };

        public VisioApplicationOperationsWrapper(
            IExceptionLogger exceptionLogger,
            IMarshalWrapper marshalWrapper,
            IOpenDocumentsSettings openDocumentsSettings
        )
        {
            this.openDocumentsSettings = openDocumentsSettings;
            this.marshalWrapper = marshalWrapper;
            this.exceptionLogger = exceptionLogger;

            // When StartVisioBeforeDownload is off the list is empty, so the manager never routes
            // any extension here.
            ExtensionsForHandling = this.openDocumentsSettings.StartVisioBeforeDownload ?
                new List<string>
                {
                    "vsdx",
                    "vssx",
                    "vstx",
                    "vsdm",
                    "vssm",
                    "vstm",
                    "vsd",
                    "vss",
                    "vst"
                } : new List<string>();
        }

        public List<string> ExtensionsForHandling { get; }

        /// <summary>
        /// When the setting is off, CreateVisioApplication returns null and the info is built with
        /// a null object and a first argument of true. On any exception, whatever was created is
        /// released, the error is logged and null is returned.
        /// </summary>
        public MsOfficeApplicationInfo CreateMsApplication()
        {
            object visioApplication = null;

            try
            {
                visioApplication = this.CreateVisioApplication();
                return new MsOfficeApplicationInfo(visioApplication == null, this.MsOfficeApplication, visioApplication);
            }
            catch (Exception e)
            {
                this.marshalWrapper.ReleaseComObject(visioApplication);
                this.exceptionLogger.Log(e, true, false);
            }

            return null;
        }

        public bool OpenDocument(MsOfficeApplicationInfo msOfficeApplicationInfo, bool shouldOpenReadOnly, string fileName)
        {
            var objectToDispose = new List<object>();

            try
            {
                if (msOfficeApplicationInfo.MsOfficeApplicationComObject is Visio.Application visioApplication)
                {
                    visioApplication.Visible = true;

                    var visioDocuments = visioApplication.Documents;
                    objectToDispose.Add(visioDocuments);

                    // Examples: "plan.vstx" read-only uses AddEx with the visOpenRO flag, and
                    // writable uses Add, which starts a new document from the template.
                    // "plan.vsdx" read-only uses OpenEx with visOpenRO, and writable uses Open.
                    // The extension check ignores case.
                    var visioDocument =
                        templateExtensions.Contains(ZentaNor.Client.Common.Contracts.Infrastructure.FileNameNormalization.GetFileExtensionWithoutDot(fileName), StringComparer.OrdinalIgnoreCase) ?
                        (shouldOpenReadOnly ? visioDocuments.AddEx(fileName, Visio.VisMeasurementSystem.visMSDefault,
                            (short)Visio.VisOpenSaveArgs.visOpenRO, 0) : visioDocuments.Add(fileName)) :
                        (shouldOpenReadOnly ? visioDocuments.OpenEx(fileName, (short)Visio.VisOpenSaveArgs.visOpenRO) : visioDocuments.Open(fileName));
                    objectToDispose.Add(visioDocument);

                    this.ActivateVisioApplication(visioApplication, objectToDispose);

                    return true;
                }
            }
            finally
            {
                this.marshalWrapper.ReleaseComObjects(objectToDispose, true);
            }

            return false;
        }

        public bool ActivateDocument(MsOfficeApplicationInfo msOfficeApplicationInfo, string fileName)
        {
            return false;
        }

        /// <summary>
        /// Unlike Excel and PowerPoint, there is no check for visibility or open documents; the
        /// manager calls this only when the info's IsInitializedByOpeningProcess flag is true.
        /// </summary>
        public void CloseMsOfficeApplication(MsOfficeApplicationInfo msOfficeApplicationInfo)
        {
            if (msOfficeApplicationInfo.MsOfficeApplicationComObject is Visio.Application visioApplication)
            {
                visioApplication.Quit();
            }
        }

        /// <summary>
        /// No count is kept, so each call releases the given reference.
        /// </summary>
        public void ReleaseMsApplication(MsOfficeApplicationInfo msOfficeApplicationInfo)
        {
            this.marshalWrapper.ReleaseComObject(msOfficeApplicationInfo.MsOfficeApplicationComObject);
        }

        /// <summary>
        /// Starts a new instance from a fixed class id and keeps it hidden until OpenDocument makes
        /// it visible.
        /// </summary>
        private Visio.Application CreateVisioApplication()
        {
            if (!this.openDocumentsSettings.StartVisioBeforeDownload)
            {
                return null;
            }

            var visioApplication = (Visio.Application)Activator.CreateInstance(
                Type.GetTypeFromCLSID(new Guid("00021A20-0000-0000-C000-000000000046")));
            visioApplication.Visible = false;

            return visioApplication;
        }

        /// <summary>
        /// The application's main window is added to the release list, passed to NullCheck, which
        /// calls SetForegroundWindow with its native handle, and then activated.
        /// </summary>
        private void ActivateVisioApplication(Visio.Application application, List<object> objectToDispose)
        {
            var window = application?.Window;
            objectToDispose.Add(window);

            window.NullCheck(i => NativeMethods.SetForegroundWindow(new IntPtr(i.WindowHandle)));

            window?.Activate();
        }
    }
}
