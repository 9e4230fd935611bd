/*
 * Wraps one Excel Workbook behind the add-in's IOfficeDocument contract. It exposes saving,
 * exporting, copying, closing, title and recent-file handling, and state queries such as
 * read-only, unsaved changes and window visibility. Every public and private member runs its body
 * inside the same trace pattern built on a shared ITraceLogCallDecorator: OnEntry, then
 * OnException deciding whether a failure is rethrown, then OnExit with the result. Most COM calls
 * go through ComRetryLaterInterceptionBehavior.Retry. Saving paths switch
 * Application.DisplayAlerts off and restore it in a finally block, so Excel prompts are suppressed
 * only for the duration of the save.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Threading;
using DecoratorAddin.Decorators;
using ZentaNor.Client.AddIn;
using ZentaNor.Client.Common.Contracts.Enums;
using ZentaNor.Client.Common.Contracts.Infrastructure;
using ZentaNor.Client.Common.Contracts.Interfaces;
using ZentaNor.Client.Common.Contracts.Models;
using ZentaNor.Client.Common.Helpers;
using ZentaNor.Client.Common.Properties;
using ZentaNor.Decorators.Contract;
using ZentaNor.Decorators.Contract.DecoratorFactories;
using Microsoft.Office.Interop.Excel;

namespace ZentaNor.Client.ExcelAddIn
{
    /// <summary>
    /// Derives from BaseOfficeDocument, which receives the raw workbook. This class keeps its own
    /// retry-wrapped reference for all Excel calls it makes itself.
    /// </summary>
    public class ExcelDocument : BaseOfficeDocument, IOfficeDocument
    {
        private const string CSV_FINE_EXTENSION = ".csv";
        private const string SAVEAS_DIALOG = "SAVE.AS?()";
        private const int MAX_TITLE_LENGTH = 200;
        private const string CROP_MARKER = "...";
        private const string REPAIRED_MARKER = "[Repaired]";
        private const int COM_OPERATION_MAX_RETRY_COUNT = 5;

        /// <summary>
        /// Resolved once, on first use, from DefaultFactory and shared by every ExcelDocument
        /// instance. All trace entry, exception and exit calls in the class go through this single
        /// decorator.
        /// </summary>
        private static readonly Lazy<ITraceLogCallDecorator> ITraceLogCallDecorator =
            new Lazy<ITraceLogCallDecorator>(() => DefaultFactory.GetDecorator<ITraceLogCallDecorator>());

        private readonly Workbook workbook;
        private readonly IMarshalWrapper marshalWrapper;
        private readonly FileNameFormatTemplateHelper fileNameFormatTemplateHelper;
        /// <summary>
        /// Backing delegate for PageSettingsConflict. It is only read and replaced through the
        /// compare-and-swap loops in the event accessors.
        /// </summary>
        private EventHandler<NDPageSettingsConflictEventArgs> pageSettingsConflict;

        public ExcelDocument(Workbook workbook,
                             IExceptionLogger exceptionLogger,
                             IProcessesHelper processesHelper,
                             IMarshalWrapper marshalWrapper,
                             bool protectedView, FileNameFormatTemplateHelper fileNameFormatTemplateHelper)
            : base(workbook, exceptionLogger, processesHelper)
        {
            // The null check runs before wrapping, so a null workbook fails here with an argument
            // error instead of inside the wrapper.
            Guard.ArgumentNotNull(workbook, "workbook");
            // The stored field is the object returned by ComRetryLaterWrapper<Workbook>.Wrap, so
            // every later workbook member access in this class goes through that wrapper. The base
            // constructor received the unwrapped instance.
            this.workbook = ComRetryLaterWrapper<Workbook>.Wrap(workbook);
            this.marshalWrapper = marshalWrapper;
            this.fileNameFormatTemplateHelper = fileNameFormatTemplateHelper;
            // Only recorded from the caller's flag. Nothing in this class reads the workbook to
            // confirm it.
            IsOpenedInProtectedView = protectedView;
        }

        public bool IsOpenedInProtectedView { get; private set; }

        public void SetTitle(string name, string identifier, string versionLabel)
        {
            // The call arguments are captured for tracing. If OnException returns true, the
            // exception is swallowed, OnExit still runs and the caller sees a normal return, with
            // the default result for methods that return a value.
            var callInformation = new CallInformation
            {
                Instance = this,
                Method = MethodBase.GetCurrentMethod(),
                MethodArguments = new object[] { name, identifier, versionLabel }
            };
            try
            {
                ITraceLogCallDecorator.Value.OnEntry(callInformation);

                // The template is formatted with name as {0}, identifier as {1}, versionLabel as
                // {2} and, only for read-only workbooks, the read-only marker as an appended {3}.
                // For writable workbooks the fourth argument is passed but unused.
                string titleFormat = fileNameFormatTemplateHelper.GetApplicationTitleTemplate();
                if (IsReadOnly)
                    titleFormat = titleFormat + " {3}";

                string initialTitle = string.Format(titleFormat, name, identifier, versionLabel, Resources.ReadOnlyMarker);
                // Positive when the formatted title exceeds 200 characters. Example: a
                // 230-character title gives cropLength 30, so the name loses 33 characters and
                // gains "...", a net cut of 30, which brings the title to exactly 200 when the
                // name appears once in the template.
                int cropLength = initialTitle.Length - MAX_TITLE_LENGTH;
                if (cropLength > 0)
                {
                    // The extra CROP_MARKER.Length leaves room for the "..." appended below. A
                    // name shorter than cropLength plus 3 makes Substring throw
                    // ArgumentOutOfRangeException, which goes to the trace exception handler and
                    // leaves the caption unchanged.
                    name = name.Substring(0, name.Length - cropLength - CROP_MARKER.Length);
                    initialTitle = string.Format(titleFormat, name + CROP_MARKER, identifier, versionLabel, Resources.ReadOnlyMarker);
                }
                SetTitle(initialTitle);
            }
            catch (Exception ex)
            {
                if (!ITraceLogCallDecorator.Value.OnException(callInformation, ex))
                    throw;
            }
            ITraceLogCallDecorator.Value.OnExit(callInformation, null);
        }

        public void SetTitle(string title)
        {
            var callInformation = new CallInformation
            {
                Instance = this,
                Method = MethodBase.GetCurrentMethod(),
                MethodArguments = new object[] { title }
            };
            try
            {
                ITraceLogCallDecorator.Value.OnEntry(callInformation);
                // The read, compare and write run as one retried unit. The first window's caption
                // is rewritten only when it differs, so repeated calls with the same title make no
                // COM write.
                ComRetryLaterInterceptionBehavior.Retry(() =>
                {
                    if (workbook.Windows[1].Caption != title)
                    {
                        // The assignment alone runs through SuppressVbaEIgnoreException, inside
                        // the retried block.
                        ComRetryLaterInterceptionBehavior.SuppressVbaEIgnoreException(() =>
                        {
                            workbook.Windows[1].Caption = title;
                        });
                    }
                });
            }
            catch (Exception ex)
            {
                if (!ITraceLogCallDecorator.Value.OnException(callInformation, ex))
                   throw;
            }
            ITraceLogCallDecorator.Value.OnExit(callInformation, null);
        }

        public event EventHandler<NDPageSettingsConflictEventArgs> PageSettingsConflict
        {
            add
            {
                var callInformation = new CallInformation
                {
                    Instance = this,
                    Method = MethodBase.GetCurrentMethod(),
                    MethodArguments = new object[] { value }
                };
                try
                {
                    ITraceLogCallDecorator.Value.OnEntry(callInformation);
                    // Lock-free subscribe: read the current delegate, build the combined list,
                    // then publish it only if the field still holds the value that was read.
                    EventHandler<NDPageSettingsConflictEventArgs> eventHandler = pageSettingsConflict;
                    EventHandler<NDPageSettingsConflictEventArgs> comparand;
                    do
                    {
                        comparand = eventHandler;
                        EventHandler<NDPageSettingsConflictEventArgs> combinedHandler = (EventHandler<NDPageSettingsConflictEventArgs>)Delegate.Combine(comparand, value);
                        // CompareExchange returns the value the field held before the call. If
                        // another thread changed the field in between, that value differs from
                        // comparand and the loop retries with the fresh list, so no concurrent
                        // subscription is lost.
                        eventHandler = Interlocked.CompareExchange(ref pageSettingsConflict, combinedHandler, comparand);
                    }
                    while ((object)eventHandler != comparand);
                }
                catch (Exception ex)
                {
                    if (!ITraceLogCallDecorator.Value.OnException(callInformation, ex))
                        throw;
                }
                ITraceLogCallDecorator.Value.OnExit(callInformation, null);
            }
            remove
            {
                var callInformation = new CallInformation
                {
                    Instance = this,
                    Method = MethodBase.GetCurrentMethod(),
                    MethodArguments = new object[] { value }
                };
                try
                {
                    ITraceLogCallDecorator.Value.OnEntry(callInformation);
                    EventHandler<NDPageSettingsConflictEventArgs> eventHandler = pageSettingsConflict;
                    EventHandler<NDPageSettingsConflictEventArgs> comparand;
                    do
                    {
                        comparand = eventHandler;
                        // Delegate.Remove drops the last matching occurrence of value. Removing a
                        // handler that was never added leaves the list unchanged, and removing the
                        // last handler leaves null in the field.
                        EventHandler<NDPageSettingsConflictEventArgs> remainingHandler = (EventHandler<NDPageSettingsConflictEventArgs>)Delegate.Remove(comparand, value);
                        eventHandler = Interlocked.CompareExchange(ref pageSettingsConflict, remainingHandler, comparand);
                    }
                    while ((object)eventHandler != comparand);
                }
                catch (Exception ex)
                {
                    if (!ITraceLogCallDecorator.Value.OnException(callInformation, ex))
                        throw;
                }
                ITraceLogCallDecorator.Value.OnExit(callInformation, null);
            }
        }

        /// <summary>
        /// Removes this workbook's entries from Excel's recent-files list. All failures stay inside
        /// the method: a COMException on one entry is skipped, and anything else is logged.
        /// </summary>
        public void DeleteFromMru()
        {
            var callInformation = new CallInformation
            {
                Instance = this,
                Method = MethodBase.GetCurrentMethod(),
                MethodArguments = new object[] { }
            };
            try
            {
                ITraceLogCallDecorator.Value.OnEntry(callInformation);
                try
                {
                    var workbookPath = ComRetryLaterInterceptionBehavior.Retry(() => workbook.Path);
                    var name = ComRetryLaterInterceptionBehavior.Retry(() => workbook.Name);
                    // The path is rebuilt from Path and Name and normalized the same way as
                    // FileName, so it can be compared with each recent entry's Path.
                    var fullPath = FileNameNormalization.GetFullPath(Path.Combine(workbookPath, name));

                    // The recent files are copied into a List up front, so deleting entries inside
                    // the loop does not alter the collection being iterated.
                    var recentFileList = ComRetryLaterInterceptionBehavior.Retry(() => workbook.Application.RecentFiles.OfType<RecentFile>()
                        .ToList());

                    foreach (var recentFile in recentFileList)
                    {
                        // Each entry is handled in its own try block, so one entry whose Path or
                        // Delete fails with a COMException does not stop the rest from being
                        // checked.
                        try
                        {
                            var file = recentFile;
                            var path = ComRetryLaterInterceptionBehavior.Retry(() => file.Path);
                            // The comparison is ordinal and case-sensitive, and it deletes every
                            // entry whose path matches, not just the first.
                            if (fullPath == path)
                                ComRetryLaterInterceptionBehavior.Retry(() => file.Delete());
                        }
                        catch (COMException)
                        {
                        }
                    }
                }
                catch (Exception ex)
                {
                    // Logged and swallowed, so a failure reading the workbook path or the
                    // recent-file list never reaches the trace exception handler.
                    ExceptionLogger.Log(ex, true);
                }
            }
            catch (Exception ex)
            {
                if (!ITraceLogCallDecorator.Value.OnException(callInformation, ex))
                    throw;
            }
            ITraceLogCallDecorator.Value.OnExit(callInformation, null);
        }

        // ReSharper disable once SuspiciousTypeConversion.Global
        public override void Save()
        {
            var callInformation = new CallInformation
            {
                Instance = this,
                Method = MethodBase.GetCurrentMethod(),
                MethodArguments = new object[] { }
            };
            try
            {
                ITraceLogCallDecorator.Value.OnEntry(callInformation);
                // Saves in the workbook's current format and location.
                workbook.Save();

                // For files ending in .csv (case-insensitive), Saved is forced to true after
                // saving when Excel still reports it false. HasChanges then returns false after a
                // CSV save.
                if (string.Equals(Path.GetExtension(workbook.FullName), CSV_FINE_EXTENSION,
                    StringComparison.OrdinalIgnoreCase) && workbook.Saved == false)
                    workbook.Saved = true;
            }
            catch (Exception ex)
            {
                if (!ITraceLogCallDecorator.Value.OnException(callInformation, ex))
                    throw;
            }
            ITraceLogCallDecorator.Value.OnExit(callInformation, null);
        }

        public override void SaveAs(string fileName, DocumentTypeFilterItem fileFormat, BookmarksType? bookmarksType)
        {
            var callInformation = new CallInformation
            {
                Instance = this,
                Method = MethodBase.GetCurrentMethod(),
                MethodArguments = new object[] { fileName, fileFormat, bookmarksType }
            };
            try
            {
                ITraceLogCallDecorator.Value.OnEntry(callInformation);
                // FileName is the normalized full path. When the target differs
                // case-insensitively, the first window's caption is assigned false before saving.
                // Saving under the same name leaves the caption as SetTitle set it.
                if (!FileName.Equals(fileName, StringComparison.OrdinalIgnoreCase))
                    ComRetryLaterInterceptionBehavior.Retry(
                        () => workbook.Windows[1].Caption = false);

                AtomicSaveAs(fileName, fileFormat);
            }
            catch (Exception ex)
            {
                if (!ITraceLogCallDecorator.Value.OnException(callInformation, ex))
                    throw;
            }
            ITraceLogCallDecorator.Value.OnExit(callInformation, null);
        }

        /// <summary>
        /// Writes a copy to fileName without changing the workbook's own path. Any save failure
        /// goes to the trace exception handler, unlike Copy, which logs it and returns false.
        /// </summary>
        public override void SaveCopyAs(string fileName)
        {
            var callInformation = new CallInformation
            {
                Instance = this,
                Method = MethodBase.GetCurrentMethod(),
                MethodArguments = new object[] { fileName }
            };
            try
            {
                ITraceLogCallDecorator.Value.OnEntry(callInformation);
                // Alerts are turned off so Excel shows no prompt during the copy. The finally
                // block sets them back to true whatever their earlier value was.
                ComRetryLaterInterceptionBehavior.Retry(() => workbook.Application.DisplayAlerts = false);
                try
                {
                    workbook.SaveCopyAs(fileName);
                }
                finally
                {
                    ComRetryLaterInterceptionBehavior.Retry(() => workbook.Application.DisplayAlerts = true);
                }
            }
            catch (Exception ex)
            {
                if (!ITraceLogCallDecorator.Value.OnException(callInformation, ex))
                    throw;
            }
            ITraceLogCallDecorator.Value.OnExit(callInformation, null);
        }

        public override void Activate()
        {
            var callInformation = new CallInformation
            {
                Instance = this,
                Method = MethodBase.GetCurrentMethod(),
                MethodArguments = new object[] { }
            };
            try
            {
                ITraceLogCallDecorator.Value.OnEntry(callInformation);
                // Activates the workbook's current active sheet through a retried call.
                ComRetryLaterInterceptionBehavior.Retry(
                    () => workbook.ActiveSheet.Activate());
            }
            catch (Exception ex)
            {
                if (!ITraceLogCallDecorator.Value.OnException(callInformation, ex))
                    throw;
            }
            ITraceLogCallDecorator.Value.OnExit(callInformation, null);
        }

        /// <summary>
        /// Makes no Excel call. It reports the settings position as the current one, no invalid
        /// position and no conflict.
        /// </summary>
        public bool HasStampLocationConflict(StampLocation stampPositionInSettings, out StampLocation currentPosition, out bool hasInvalidStampPosition)
        {
            var result = false;
            // The out parameters must be definitely assigned before they are read into the trace
            // argument array below.
            currentPosition = default(StampLocation);
            hasInvalidStampPosition = false;
            var callInformation = new CallInformation
            {
                Instance = this,
                Method = MethodBase.GetCurrentMethod(),
                MethodArguments = new object[] { stampPositionInSettings, currentPosition, hasInvalidStampPosition }
            };
            try
            {
                ITraceLogCallDecorator.Value.OnEntry(callInformation);
                currentPosition = stampPositionInSettings;
                hasInvalidStampPosition = false;
                result = false;
            }
            catch (Exception ex)
            {
                if (!ITraceLogCallDecorator.Value.OnException(callInformation, ex))
                    throw;
            }
            ITraceLogCallDecorator.Value.OnExit(callInformation, result);
            return result;
        }

        public override bool IsNew
        {
            // True for a workbook that has never been saved (empty Path), or when the first
            // window's caption ends with "[Repaired]". Because SetTitle rewrites that caption, the
            // second test depends on the caption not having been replaced yet.
            get { return string.IsNullOrEmpty(workbook.Path) || ComRetryLaterInterceptionBehavior.Retry(() => workbook.Windows[1].Caption.EndsWith(REPAIRED_MARKER)); }
        }

        public override bool IsReadOnly
        {
            get { return workbook.ReadOnly; }
            // Read-only state comes only from the workbook, so the inherited setter rejects every
            // assignment.
            protected set
            {
                throw new InvalidOperationException();
            }
        }

        /// <summary>
        /// The inverse of Workbook.Saved in both directions. Setting HasChanges to false marks the
        /// workbook as saved.
        /// </summary>
        public override bool HasChanges
        {
            get { return !workbook.Saved; }
            set { workbook.Saved = !value; }
        }

        public override string FileName
        {
            // Normalized with the same FileNameNormalization helper that DeleteFromMru uses for
            // its comparison.
            get { return FileNameNormalization.GetFullPath(workbook.FullName); }
            protected set
            {
                throw new InvalidOperationException();
            }
        }

        /// <summary>
        /// Does nothing beyond the trace entry and exit calls. No stamp is written to the workbook.
        /// </summary>
        public override void SetStamp(StampInfo stampInfo)
        {
            var callInformation = new CallInformation
            {
                Instance = this,
                Method = MethodBase.GetCurrentMethod(),
                MethodArguments = new object[] { stampInfo }
            };
            try
            {
                ITraceLogCallDecorator.Value.OnEntry(callInformation);
            }
            catch (Exception ex)
            {
                if (!ITraceLogCallDecorator.Value.OnException(callInformation, ex))
                    throw;
            }
            ITraceLogCallDecorator.Value.OnExit(callInformation, null);
        }

        public override void Close()
        {
            var callInformation = new CallInformation
            {
                Instance = this,
                Method = MethodBase.GetCurrentMethod(),
                MethodArguments = new object[] { }
            };
            try
            {
                ITraceLogCallDecorator.Value.OnEntry(callInformation);
                // All three optional Close arguments are omitted, so Excel applies its own
                // defaults, including its handling of unsaved changes.
                workbook.Close(Type.Missing, Type.Missing, Type.Missing);
            }
            catch (Exception ex)
            {
                if (!ITraceLogCallDecorator.Value.OnException(callInformation, ex))
                    throw;
            }
            ITraceLogCallDecorator.Value.OnExit(callInformation, null);
        }

        public bool OpenStandardSaveDialog()
        {
            var result = false;
            var callInformation = new CallInformation
            {
                Instance = this,
                Method = MethodBase.GetCurrentMethod(),
                MethodArguments = new object[] { }
            };
            try
            {
                ITraceLogCallDecorator.Value.OnEntry(callInformation);
                // The workbook is activated first so that the macro in SAVEAS_DIALOG runs against
                // this workbook, not whichever one was active.
                workbook.Activate();
                // The macro's return value becomes the method's result. If the call fails and the
                // trace handler swallows the exception, the method returns false.
                result = ComRetryLaterInterceptionBehavior.Retry(
                    () => workbook.Application.ExecuteExcel4Macro(SAVEAS_DIALOG));
            }
            catch (Exception ex)
            {
                if (!ITraceLogCallDecorator.Value.OnException(callInformation, ex))
                    throw;
            }
            ITraceLogCallDecorator.Value.OnExit(callInformation, result);
            return result;
        }

        /// <summary>
        /// Constant answer. No workbook protection is inspected.
        /// </summary>
        public override bool HasContentProtection
        {
            get { return false; }
        }

        public bool IsConvertedFromFormat97
        {
            get { return false; }
        }

        public CompareDocumentsData CompareDocumentsData
        {
            get { return null; }
        }

        /// <summary>
        /// Does nothing beyond the trace entry and exit calls.
        /// </summary>
        public void SaveDocumentWithoutReopening(string fileName, DocumentTypeFilterItem fileFormat)
        {
            var callInformation = new CallInformation
            {
                Instance = this,
                Method = MethodBase.GetCurrentMethod(),
                MethodArguments = new object[] { fileName, fileFormat }
            };
            try
            {
                ITraceLogCallDecorator.Value.OnEntry(callInformation);
            }
            catch (Exception ex)
            {
                if (!ITraceLogCallDecorator.Value.OnException(callInformation, ex))
                    throw;
            }
            ITraceLogCallDecorator.Value.OnExit(callInformation, null);
        }

        /// <summary>
        /// Acts only on export formats, and then closes the workbook instead of reopening anything.
        /// A null fileFormat or a non-export format leaves the workbook untouched.
        /// </summary>
        public override void ReopenDocumentIfExported(string fileName, DocumentTypeFilterItem fileFormat)
        {
            var callInformation = new CallInformation
            {
                Instance = this,
                Method = MethodBase.GetCurrentMethod(),
                MethodArguments = new object[] { fileName, fileFormat }
            };
            try
            {
                ITraceLogCallDecorator.Value.OnEntry(callInformation);
                if (fileFormat != null && fileFormat.IsExport)
                {
                    // Marking the workbook saved means the Close below finds no pending changes to
                    // ask about.
                    workbook.Saved = true;
                    var interactiveRestored = true;
                    try
                    {
                        // Application.Interactive is switched back on if it is off before the
                        // workbook is closed.
                        if (!ComRetryLaterInterceptionBehavior.Retry(() => workbook.Application.Interactive))
                        {
                            ComRetryLaterInterceptionBehavior.Retry(() => workbook.Application.Interactive = true);
                        }
                    }
                    catch (Exception)
                    {
                        // If Interactive cannot be read or set, the workbook is left open instead
                        // of being closed while Excel may be non-interactive.
                        interactiveRestored = false;
                    }
                    if (interactiveRestored)
                        workbook.Close();
                }
            }
            catch (Exception ex)
            {
                if (!ITraceLogCallDecorator.Value.OnException(callInformation, ex))
                    throw;
            }
            ITraceLogCallDecorator.Value.OnExit(callInformation, null);
        }

        /// <summary>
        /// Returns true as soon as any window of the workbook is visible. It returns false when all
        /// windows are hidden or there are none, and true when enumeration fails.
        /// </summary>
        public bool IsInVisibleMode()
        {
            var result = false;
            var callInformation = new CallInformation
            {
                Instance = this,
                Method = MethodBase.GetCurrentMethod(),
                MethodArguments = new object[] { }
            };
            try
            {
                ITraceLogCallDecorator.Value.OnEntry(callInformation);
                // Collects every COM object obtained during enumeration (the Windows collection
                // and each Window), so all of them are released in the finally block, including
                // after an early break or an exception.
                var com = new List<object>();
                try
                {
                    var windows = ComRetryLaterInterceptionBehavior.Retry(() => workbook.Windows);
                    com.Add(windows);
                    var windowsEnumerator = ComRetryLaterInterceptionBehavior.Retry(() => windows.GetEnumerator());
                    // Each step of the enumeration (MoveNext and Current) is retried separately.
                    // The loop stops at the first visible window.
                    while (ComRetryLaterInterceptionBehavior.Retry(() => windowsEnumerator.MoveNext()))
                    {
                        var window = ComRetryLaterInterceptionBehavior.Retry(() => (Window)windowsEnumerator.Current);
                        com.Add(window);
                        if (window.Visible)
                        {
                            result = true;
                            break;
                        }
                    }
                }
                catch (Exception ex)
                {
                    // A failure is logged and treated as visible. A workbook whose windows cannot
                    // be inspected is reported as shown, not hidden.
                    ExceptionLogger.Log(ex, true);
                    result = true;
                }
                finally
                {
                    marshalWrapper.ReleaseComObjects(com);
                }
            }
            catch (Exception ex)
            {
                if (!ITraceLogCallDecorator.Value.OnException(callInformation, ex))
                    throw;
            }
            ITraceLogCallDecorator.Value.OnExit(callInformation, result);
            return result;
        }

        /// <summary>
        /// Returns true when the copy is written, and false after logging any failure. Save errors
        /// never reach the trace exception handler here.
        /// </summary>
        public bool Copy(string filePath)
        {
            var result = false;
            var callInformation = new CallInformation
            {
                Instance = this,
                Method = MethodBase.GetCurrentMethod(),
                MethodArguments = new object[] { filePath }
            };
            try
            {
                ITraceLogCallDecorator.Value.OnEntry(callInformation);
                try
                {
                    // Alerts are switched through ChangeDisplayAlertsSafe, which retries and logs
                    // instead of throwing, so neither the setup nor the restore in finally can
                    // replace a save error.
                    ChangeDisplayAlertsSafe(false);
                    workbook.SaveCopyAs(filePath);
                    result = true;
                }
                catch (Exception ex)
                {
                    ExceptionLogger.Log(ex, true);
                    result = false;
                }
                finally
                {
                    ChangeDisplayAlertsSafe(true);
                }
            }
            catch (Exception ex)
            {
                if (!ITraceLogCallDecorator.Value.OnException(callInformation, ex))
                    throw;
            }
            ITraceLogCallDecorator.Value.OnExit(callInformation, result);
            return result;
        }

        /// <summary>
        /// Alerts stay off for the whole save, and the finally block turns them back on even when
        /// the save throws.
        /// </summary>
        private void AtomicSaveAs(string fileName, DocumentTypeFilterItem fileFormat)
        {
            var callInformation = new CallInformation
            {
                Instance = this,
                Method = MethodBase.GetCurrentMethod(),
                MethodArguments = new object[] { fileName, fileFormat }
            };
            try
            {
                ITraceLogCallDecorator.Value.OnEntry(callInformation);
                ChangeDisplayAlertsSafe(false);
                try
                {
                    // A null fileFormat falls through to a plain SaveAs that keeps Excel's choice
                    // of format.
                    if (fileFormat != null)
                    {
                        if (fileFormat.IsExport)
                        {
                            // For export formats, SaveAsType is cast to XlFixedFormatType and the
                            // workbook is exported to fileName. The workbook itself keeps its path
                            // and saved state, and the exported file is then opened through
                            // OpenExportedDocumentSafe.
                            workbook.ExportAsFixedFormat((XlFixedFormatType)fileFormat.SaveAsType, fileName,
                                Type.Missing, Type.Missing, Type.Missing, Type.Missing,
                                Type.Missing, Type.Missing, Type.Missing);

                            OpenExportedDocumentSafe(fileName);
                        }
                        else
                            workbook.SaveAs(fileName, fileFormat.SaveAsType, Type.Missing, Type.Missing, Type.Missing, Type.Missing,
                                XlSaveAsAccessMode.xlNoChange, Type.Missing, Type.Missing,
                                Type.Missing, Type.Missing, true);
                    }
                    else
                    {
                        // Same SaveAs as the typed branch, with FileFormat omitted: access mode
                        // xlNoChange and the final Local argument set to true.
                        workbook.SaveAs(fileName, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing,
                            XlSaveAsAccessMode.xlNoChange, Type.Missing, Type.Missing,
                            Type.Missing, Type.Missing, true);
                    }
                }
                finally
                {
                    // Restores alerts even if the export, SaveAs or OpenExportedDocumentSafe
                    // throws.
                    ChangeDisplayAlertsSafe(true);
                }
            }
            catch (Exception ex)
            {
                if (!ITraceLogCallDecorator.Value.OnException(callInformation, ex))
                    throw;
            }
            ITraceLogCallDecorator.Value.OnExit(callInformation, null);
        }

        /// <summary>
        /// Sets Application.DisplayAlerts with a bounded retry. It logs failures instead of
        /// throwing, so callers can use it freely in finally blocks.
        /// </summary>
        private void ChangeDisplayAlertsSafe(bool displayAlertsValue)
        {
            var callInformation = new CallInformation
            {
                Instance = this,
                Method = MethodBase.GetCurrentMethod(),
                MethodArguments = new object[] { displayAlertsValue }
            };
            try
            {
                ITraceLogCallDecorator.Value.OnEntry(callInformation);
                try
                {
                    // Retries up to COM_OPERATION_MAX_RETRY_COUNT (5) times, unlike the other COM
                    // calls, which use Retry without an explicit count.
                    ComRetryLaterInterceptionBehavior.RetryNumberOfTimes(
                        () => workbook.Application.DisplayAlerts = displayAlertsValue, COM_OPERATION_MAX_RETRY_COUNT);
                }
                catch (Exception ex)
                {
                    ExceptionLogger.Log(ex, true);
                }
            }
            catch (Exception ex)
            {
                if (!ITraceLogCallDecorator.Value.OnException(callInformation, ex))
                    throw;
            }
            ITraceLogCallDecorator.Value.OnExit(callInformation, null);
        }

        /// <summary>
        /// Explicit interface implementation. It adds tracing around BaseOfficeDocument.IsEmbedded
        /// and returns that result unchanged.
        /// </summary>
        bool IOfficeDocument.IsEmbedded()
        {
            var result = false;
            var callInformation = new CallInformation
            {
                Instance = this,
                Method = MethodBase.GetCurrentMethod(),
                MethodArguments = new object[] { }
            };
            try
            {
                ITraceLogCallDecorator.Value.OnEntry(callInformation);
                result = base.IsEmbedded();
            }
            catch (Exception ex)
            {
                if (!ITraceLogCallDecorator.Value.OnException(callInformation, ex))
                    throw;
            }
            ITraceLogCallDecorator.Value.OnExit(callInformation, result);
            return result;
        }
    }
}
