/*
 * PowerPoint handler that the Office manager routes to. It keeps no shared cache or count: every
 * CreateMsApplication goes to the base GetMsApplication, and every release frees the given COM
 * reference. OpenDocument shows PowerPoint, opens the file and brings the presentation forward,
 * with all touched COM objects released in a finally block. ActivateDocument does nothing and
 * returns false. CloseMsOfficeApplication quits only a hidden, empty instance.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using PowerPoint = Microsoft.Office.Interop.PowerPoint;
using ZentaNor.Client.Common.Contracts;
using ZentaNor.Client.Common.Contracts.Enums;
using ZentaNor.Client.Common.Contracts.Infrastructure;
using ZentaNor.Client.Common.Contracts.Infrastructure.ObtainDocument;
using ZentaNor.Client.Common.Contracts.Interfaces;
using Office = Microsoft.Office.Core;
using ZentaNor.Client.Common.Infrastructure;
using FileNameNormalization = ZentaNor.Client.Common.Contracts.Infrastructure.FileNameNormalization;

namespace ZentaNor.Client.BusinessLogic.MsOffice
{
    public class PowerPointApplicationOperationsWrapper : BaseMsOfficeApplicationOperationsWrapper, IMsOfficeApplicationOperationsWrapper
    {
        public MsOfficeApplication MsOfficeApplication { get; } = MsOfficeApplication.PowerPoint;

        /// <summary>
        /// Filled regardless of any setting, unlike the Excel and Visio lists, so these extensions
        /// always route here unless an earlier wrapper claims them.
        /// </summary>
        public List<string> ExtensionsForHandling { get; } = new List<string>
        {
            "pptx",
            "ppt",
            "pptm",
            "ppsx",
            "pps",
            "ppsm",
            "potx",
            "pot",
            "potm",
            "odp",
        };

        /// <summary>
        /// Files with these extensions are opened untitled, as a new presentation based on the
        /// template rather than the template file itself.
        /// </summary>
        private string[] templateExtensions = new string[]
        {
            "pot",
            "potx",
            "potm"
        };

        public PowerPointApplicationOperationsWrapper(
            IExceptionLogger exceptionLogger,
            IMarshalWrapper marshalWrapper
        ) : base(exceptionLogger, marshalWrapper)
        {
        }

        protected override string[] ProcessName
        {
            get
            {
                return new string[] { "POWERPNT", "POWERPNT.EXE" };
            }
        }

        public MsOfficeApplicationInfo CreateMsApplication()
        {
            return GetMsApplication("PowerPoint.Application", MsOfficeApplication, CreatePowerPointApplication);
        }

        public bool OpenDocument(MsOfficeApplicationInfo msOfficeApplicationInfo, bool shouldOpenReadOnly, string fileName)
        {
            var objectToDispose = new List<object>();
            try
            {
                var powerPpointApplication = msOfficeApplicationInfo.MsOfficeApplicationComObject as PowerPoint.Application;
                if (powerPpointApplication != null)
                {
                    // Shown before opening so the presentation appears in a visible window, even
                    // when the instance was created hidden.
                    powerPpointApplication.Visible = Office.MsoTriState.msoTrue;

                    var powerPointPresentationsCollection = powerPpointApplication.Presentations;
                    objectToDispose.Add(powerPointPresentationsCollection);

                    var readOnly = shouldOpenReadOnly ? Office.MsoTriState.msoTrue : Office.MsoTriState.msoFalse;
                    // Extension match ignores case. For example, "deck.POTM" makes the third Open
                    // argument (Untitled) true, while "deck.pptx" makes it false. The last
                    // argument asks for a window.
                    var openTemplateState = templateExtensions.Contains(FileNameNormalization.GetFileExtensionWithoutDot(fileName), StringComparer.OrdinalIgnoreCase) ? Office.MsoTriState.msoTrue : Office.MsoTriState.msoFalse;
                    var powerPointPresentation = powerPointPresentationsCollection.Open(fileName, readOnly, openTemplateState, Office.MsoTriState.msoTrue);
                    objectToDispose.Add(powerPointPresentation);

                    // The application is activated before the presentation's own window is
                    // restored and brought forward.
                    powerPpointApplication.Activate();
                    ActivatePresentation(powerPointPresentation, objectToDispose);

                    return true;
                }
            }
            finally
            {
                MarshalWrapper.ReleaseComObjects(objectToDispose, true);
            }

            return false;
        }

        /// <summary>
        /// Always false with no side effects; finding an already open presentation is not done for
        /// PowerPoint.
        /// </summary>
        public bool ActivateDocument(MsOfficeApplicationInfo msOfficeApplicationInfo, string fileName)
        {
            return false;
        }

        public void CloseMsOfficeApplication(MsOfficeApplicationInfo msOfficeApplicationInfo)
        {
            var objectToDispose = new List<object>();
            try
            {
                var powerPpointApplication = msOfficeApplicationInfo.MsOfficeApplicationComObject as PowerPoint.Application;
                if (powerPpointApplication != null)
                {
                    var powerPointPresentationsCollection = powerPpointApplication.Presentations;
                    objectToDispose.Add(powerPointPresentationsCollection);

                    // Quits only when PowerPoint is hidden and has no presentations, leaving a
                    // visible or busy instance running.
                    if (powerPpointApplication.Visible == Office.MsoTriState.msoFalse && powerPointPresentationsCollection.Count == 0)
                    {
                        powerPpointApplication.Quit();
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
            // No reference count is kept, so each call releases the reference it is given.
            MarshalWrapper.ReleaseComObject(msOfficeApplicationInfo.MsOfficeApplicationComObject);
        }

        /// <summary>
        /// Starts a new instance from a fixed class id and keeps it hidden until OpenDocument makes
        /// it visible.
        /// </summary>
        private PowerPoint.Application CreatePowerPointApplication()
        {
            var powerPointApplication = (PowerPoint.Application)Activator.CreateInstance(
                Type.GetTypeFromCLSID(new Guid("91493441-5A91-11CF-8700-00AA0060263B")));
            powerPointApplication.Visible = Office.MsoTriState.msoFalse;

            return powerPointApplication;
        }

        /// <summary>
        /// Restores the first presentation window if minimized. It then hands the first process
        /// found under any ProcessName to NullCheck, which calls SetForegroundWindow with its main
        /// window handle, and activates the window. Any error is logged and swallowed so the open
        /// still reports success.
        /// </summary>
        private void ActivatePresentation(PowerPoint.Presentation presentation, List<object> objectToDispose)
        {
            try
            {
                var presentationWindows = presentation?.Windows;
                objectToDispose.Add(presentationWindows);
                // PowerPoint collections are 1-based, so index 1 is the first window.
                var presentationWindow = presentationWindows != null && presentationWindows.Count > 0 ? presentationWindows[1] : null;
                objectToDispose.Add(presentationWindow);

                if (presentationWindow != null && presentationWindow.WindowState == PowerPoint.PpWindowState.ppWindowMinimized)
                {
                    presentationWindow.WindowState = PowerPoint.PpWindowState.ppWindowNormal;
                }

                ProcessName.SelectMany(i => System.Diagnostics.Process.GetProcessesByName(i)).FirstOrDefault().NullCheck(i => NativeMethods.SetForegroundWindow(i.MainWindowHandle));

                presentationWindow?.Activate();
            }
            catch (Exception exc)
            {
                ExceptionLogger.Log(exc, true, false);
            }
        }
    }
}
