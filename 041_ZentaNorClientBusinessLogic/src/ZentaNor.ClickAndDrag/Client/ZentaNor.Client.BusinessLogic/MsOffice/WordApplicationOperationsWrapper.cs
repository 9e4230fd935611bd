/*
 * Drives a Word instance through COM interop to open a file, or to start a new document from a
 * template, and then bring that document's window to the front. The StartWordBeforeDownload
 * setting gates the class: when it is off, ExtensionsForHandling is empty and
 * CreateWordApplication yields null. OpenDocument makes Word visible, runs the startup macro if
 * this process launched Word, opens or adds the document, and activates it. Every COM object it
 * obtains along the way goes into one list that is released in a finally block. Closing quits Word
 * only when it is hidden and empty, and releasing drops the application reference itself.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ZentaNor.Client.Common.Contracts.Enums;
using ZentaNor.Client.Common.Contracts.Infrastructure;
using ZentaNor.Client.Common.Contracts.Infrastructure.ObtainDocument;
using ZentaNor.Client.Common.Contracts.Interfaces;
using ZentaNor.Client.Common.Infrastructure;
using Word = Microsoft.Office.Interop.Word;
using FileNameNormalization = ZentaNor.Client.Common.Contracts.Infrastructure.FileNameNormalization;

namespace ZentaNor.Client.BusinessLogic.MsOffice
{
    public partial class
        WordApplicationOperationsWrapper : BaseMsOfficeApplicationOperationsWrapper,
        IMsOfficeApplicationOperationsWrapper
    {
        /// <summary>
        /// Macro name passed to Word's Run, only when this process created the Word instance.
        /// </summary>
        private const string AutoExecMacros = "AutoExec";
        private readonly IOpenDocumentsSettings openDocumentsSettings;

        /// <summary>
        /// Extensions, compared without the dot and ignoring case, for which a new document is
        /// created from the file instead of the file itself being opened.
        /// </summary>
        private string[] templateExtensions = new[] {
            "dot", // template
            "dotx", // template
            "dotm" // macro-enabled template
        };

        /// <summary>
        /// When StartWordBeforeDownload is false the handled-extension list stays empty, so this
        /// wrapper claims no file types.
        /// </summary>
        public WordApplicationOperationsWrapper(IExceptionLogger exceptionLogger, IMarshalWrapper marshalWrapper,
            IOpenDocumentsSettings openDocumentsSettings) : base(
            exceptionLogger, marshalWrapper)
        {
            this.openDocumentsSettings = openDocumentsSettings;
            ExtensionsForHandling = openDocumentsSettings.StartWordBeforeDownload
                ? new List<string>
                {
                    "docx",
                    "docm",
                    "dotx", // template
                    "dotm", // macro-enabled template
                    "doc",
                    "dot", // template
                    "htm",
                    "html",
                    "rtf",
                    "mht",
                    "mhtml",
                    "xml",
                    "odt",
                    "txt",
                    "wps",
                    "wp",
                    "wp7",
                    "wp6",
                    "wp5",
                    "wp4"
                }
                : new List<string>();
        }

        /// <summary>
        /// Both the bare name and the form with the .EXE suffix are listed for the base class.
        /// </summary>
        protected override string[] ProcessName => new[] {"WINWORD", "WINWORD.EXE"};
        public MsOfficeApplication MsOfficeApplication { get; }
        public List<string> ExtensionsForHandling { get; }

        /// <summary>
        /// CreateWordApplication is passed as the factory for the "Word.Application" ProgID; it
        /// returns null when the setting is off.
        /// </summary>
        public MsOfficeApplicationInfo CreateMsApplication() =>
            GetMsApplication("Word.Application", MsOfficeApplication, CreateWordApplication);

        public bool OpenDocument(MsOfficeApplicationInfo msOfficeApplicationInfo, bool shouldOpenReadOnly,
            string fileName)
        {
            // Holds every COM reference obtained below, so the finally block releases them whether
            // the open succeeds or throws.
            var objectsToRelease = new List<object>();
            try
            {
                // If the supplied object is not a Word application, nothing is opened and the
                // method falls through to return false.
                if (msOfficeApplicationInfo.MsOfficeApplicationComObject is Word.Application wordApplication)
                {
                    // Ensure Word window is visible before opening the document
                    wordApplication.Visible = true;

                    // The macro runs before any document is opened, and its failure does not stop
                    // the open.
                    RunMacro(wordApplication, msOfficeApplicationInfo.IsInitializedByOpeningProcess);
                    var activeWordApplicationDocuments = wordApplication.Documents;
                    objectsToRelease.Add(activeWordApplicationDocuments);
                    Word.Document newOpenedDocument;

                    // Example: "Plan.DOTX" gives "DOTX", which matches "dotx" ignoring case, so
                    // Documents.Add creates a new untitled document based on it. "plan.docx" goes
                    // to Open instead. The read-only flag applies only to the Open path.
                    bool isTemplateExtensions =
                        templateExtensions.Contains(
                            FileNameNormalization.GetFileExtensionWithoutDot(fileName),
                            StringComparer.OrdinalIgnoreCase);

                    if (!isTemplateExtensions)
                    {
                        newOpenedDocument = activeWordApplicationDocuments.Open(
                            FileName: fileName,
                            ReadOnly: shouldOpenReadOnly);
                    }
                    else
                    {
                        newOpenedDocument = activeWordApplicationDocuments.Add(Template: fileName);
                    }

                    // Ensure the newly opened document is released before closing the Word application.
                    objectsToRelease.Add(newOpenedDocument);

                    // The application is activated first; the document window is then restored and
                    // brought to the foreground.
                    wordApplication.Activate();
                    ActivateDocument(newOpenedDocument, objectsToRelease);

                    return true;
                }
            }
            finally
            {
                MarshalWrapper.ReleaseComObjects(objectsToRelease, true);
            }

            return false;
        }

        public bool ActivateDocument(MsOfficeApplicationInfo msOfficeApplicationInfo, string fileName)
        {
            return false;
        }

        /// <summary>
        /// Quits only when Word is hidden and holds no documents, so an instance the user can see
        /// or is working in stays open.
        /// </summary>
        public void CloseMsOfficeApplication(MsOfficeApplicationInfo msOfficeApplicationInfo)
        {
            var objectsToRelease = new List<object>();
            try
            {
                if (msOfficeApplicationInfo.MsOfficeApplicationComObject is Word.Application wordApplication)
                {
                    var wordApplicationDocuments = wordApplication.Documents;
                    objectsToRelease.Add(wordApplicationDocuments);

                    if (!wordApplication.Visible && wordApplicationDocuments.Count == 0)
                    {
                        wordApplication.Quit();
                    }
                }
            }
            finally
            {
                MarshalWrapper.ReleaseComObjects(objectsToRelease, true);
            }
        }

        /// <summary>
        /// Releases the application reference itself, which CloseMsOfficeApplication does not do.
        /// </summary>
        public void ReleaseMsApplication(MsOfficeApplicationInfo msOfficeApplicationInfo)
        {
            MarshalWrapper.ReleaseComObject(msOfficeApplicationInfo.MsOfficeApplicationComObject);
        }

        private Word.Application CreateWordApplication()
        {
            if (!openDocumentsSettings.StartWordBeforeDownload)
                return null;

            // The new instance starts hidden with alerts suppressed; OpenDocument later sets
            // Visible to true.
            var application = new Word.Application
            {
                Visible = false,
                DisplayAlerts = Word.WdAlertLevel.wdAlertsNone
            };
            return application;
        }

        /// <summary>
        /// Restores the first window if it is minimized, passes its handle to SetForegroundWindow,
        /// and then activates the document. Word collections are 1-based, hence index 1. Any
        /// failure is logged and swallowed, so OpenDocument still returns true for a document that
        /// opened.
        /// </summary>
        private void ActivateDocument(Word.Document document, List<object> objectsToRelease)
        {
            try
            {
                var documentWindows = ((Word._Document)document).Windows;
                objectsToRelease.Add(documentWindows);
                var documentWindow = documentWindows.Count > 0 ? documentWindows[1] : null;
                objectsToRelease.Add(documentWindow);

                if (documentWindow != null)
                {
                    if (documentWindow.WindowState == Word.WdWindowState.wdWindowStateMinimize)
                    {
                        documentWindow.WindowState = Word.WdWindowState.wdWindowStateNormal;
                    }

                    NativeMethods.SetForegroundWindow(new IntPtr(documentWindow.Hwnd));
                }

                ((Word._Document)document).Activate();
            }
            catch (Exception ex)
            {
                ExceptionLogger.Log(ex, true, false);
            }
        }

        /// <summary>
        /// The macro runs only when the flag is true, meaning this process started Word. Errors are
        /// logged and not rethrown, so the document still opens without macros.
        /// </summary>
        private void RunMacro(Word.Application wordApplication, bool isWordApplicationInitializedByOpeningProcess)
        {
            try
            {
                if (
                    isWordApplicationInitializedByOpeningProcess) // if word was already run - no sense to run macros here
                {
                    wordApplication.Run(AutoExecMacros);
                }
            }
            catch (Exception ex)
            {
                // automacros should be optional even if we get some error while trying to run automacros document should be opened without macros
                ExceptionLogger.Log(ex);
            }
        }
    }
}
