/*
 * Adapts one PowerPoint presentation to the add-in's document interfaces, so shared client code
 * can save, export, activate, copy and close it. Most members follow one pattern: build a
 * CallInformation record, call OnEntry on a lazily created trace decorator, do the work on the
 * wrapped presentation, pass any exception to OnException (which decides whether to rethrow), then
 * call OnExit with the result. The constructor wraps the presentation once, and every later call
 * in the class uses that wrapped instance. Activate and OpenStandardSaveDialog also run their COM
 * calls through ComRetryLaterInterceptionBehavior.Retry. Several members return fixed values or
 * only trace.
 */
using System;
using System.Reflection;
using Extensibility;
using System.Xml.Linq;
using Office = Microsoft.Office.Core;
using PowerPoint = Microsoft.Office.Interop.PowerPoint;
using Word = Microsoft.Office.Interop.Word;

using DecoratorAddin.Decorators;
using System.Security.Permissions;
using System.Threading;
using System.Windows.Forms;
using Microsoft.Office.Core;
using Microsoft.Office.Interop.PowerPoint;
using ZentaNor.Client.AddIn;
using ZentaNor.Client.Common.Contracts.Enums;
using ZentaNor.Client.Common.Contracts.Infrastructure;
using ZentaNor.Client.Common.Contracts.Interfaces;
using ZentaNor.Client.Common.Contracts.Models;
using ZentaNor.Client.Common.Helpers;
using ZentaNor.Client.PowerPointAddIn.Properties;
using ZentaNor.Decorators.Contract;
using ZentaNor.Client.COM;


namespace ZentaNor.Client.PowerPointAddIn
{
    /// <summary>
    /// The presentation itself holds most of the state. Saved, ReadOnly, Path and FullName are read
    /// live from it on each property access rather than being cached here.
    /// </summary>
    public class PowerPointDocument : BaseOfficeDocument, IOfficeDocument, IDocument
    {


        #region Overriden Properties & Methods

        /// <summary>
        /// If OnException returns true, the exception is swallowed and OnExit still runs. If it
        /// returns false, throw; rethrows with the original stack, and OnExit is skipped for this
        /// call.
        /// </summary>
        public override void Save()
        {
            // The same record goes to the entry, exception and exit hooks, so all three see this
            // instance, this method and its arguments.
            CallInformation callInformation = new CallInformation()
            {
                Instance = this,
                Method = MethodBase.GetCurrentMethod(),
                MethodArguments = new object[] { }
            };
            try
            {
                ((IMethodEntryDecorator)ITraceLogCallDecorator.Value).OnEntry(callInformation);
                presentation.Save();
            }
            catch (Exception ex)
            {
                bool handled = ((IExceptionHandlerDecorator)ITraceLogCallDecorator.Value).OnException(callInformation, ex);
                {
                    if (!handled)
                    {
                        throw;
                    }
                }
            }
            ((IMethodExitWithReturnValueDecorator)ITraceLogCallDecorator.Value).OnExit(callInformation, null);
        }

        /// <summary>
        /// The format picks one of three paths. A null format saves in PowerPoint's default type.
        /// An export format writes a fixed-format file and leaves the open presentation where it
        /// is. Any other format is a normal SaveAs, which rebinds the presentation to fileName.
        /// </summary>
        public override void SaveAs(string fileName, DocumentTypeFilterItem fileFormat, BookmarksType? bookmarksType)
        {
            CallInformation callInformation = new CallInformation
            {
                Instance = this,
                Method = MethodBase.GetCurrentMethod(),
                MethodArguments = new object[] { fileName, fileFormat, bookmarksType },
            };
            try
            {
                ((IMethodEntryDecorator)ITraceLogCallDecorator.Value).OnEntry(callInformation);
                if (fileFormat == null)
                {
                    // The same tri-state value is passed here as in the other SaveAs branch.
                    presentation.SaveAs(fileName, PpSaveAsFileType.ppSaveAsDefault, MsoTriState.msoTriStateMixed);
                }
                else if (fileFormat.IsExport)
                {
                    var exportType = (PpFixedFormatType)fileFormat.SaveAsType;
                    // A PDF export uses print intent, and every other fixed-format type uses
                    // screen intent. For example, an item whose SaveAsType casts to
                    // ppFixedFormatTypePDF gets ppFixedFormatIntentPrint.
                    var exportIntent = exportType == PpFixedFormatType.ppFixedFormatTypePDF ? PpFixedFormatIntent.ppFixedFormatIntentPrint : PpFixedFormatIntent.ppFixedFormatIntentScreen;
                    // Exports all slides as slides, without frames or hidden slides and without
                    // document properties. It keeps IRM settings, writes structure tags, bitmaps
                    // missing fonts and does not request PDF/A.
                    presentation.ExportAsFixedFormat(fileName, exportType, exportIntent, MsoTriState.msoFalse, PpPrintHandoutOrder.ppPrintHandoutVerticalFirst, PpPrintOutputType.ppPrintOutputSlides, MsoTriState.msoFalse, null, PpPrintRangeType.ppPrintAll, "", false, true, true, true, false, Type.Missing);
                }
                else
                {
                    // For non-export items, SaveAsType must hold a PpSaveAsFileType value. For
                    // export items it holds a PpFixedFormatType instead.
                    presentation.SaveAs(fileName, (PpSaveAsFileType)fileFormat.SaveAsType, MsoTriState.msoTriStateMixed);
                }
            }
            catch (Exception ex)
            {
                bool handled = ((IExceptionHandlerDecorator)ITraceLogCallDecorator.Value).OnException(callInformation, ex);
                {
                    if (!handled)
                    {
                        throw;
                    }
                }
            }
            ((IMethodExitWithReturnValueDecorator)ITraceLogCallDecorator.Value).OnExit(callInformation, null);
        }

        /// <summary>
        /// The outer trace wraps a Retry call, and the Retry call wraps an inner traced activation.
        /// An exception the inner handler accepts stays inside the lambda, so Retry sees it as
        /// success. An unhandled one is rethrown to Retry and, if it escapes Retry, reaches the
        /// outer handler.
        /// </summary>
        public override void Activate()
        {
            CallInformation callInformation = new CallInformation()
            {
                Instance = this,
                Method = MethodBase.GetCurrentMethod(),
                MethodArguments = new object[] { }
            };
            try
            {
                ((IMethodEntryDecorator)ITraceLogCallDecorator.Value).OnEntry(callInformation);
                ComRetryLaterInterceptionBehavior.Retry(() =>
                {
                    CallInformation callInformation1 = new CallInformation()
                    {
                        Instance = this,
                        Method = MethodBase.GetCurrentMethod(),
                        MethodArguments = new object[] { }
                    };
                    try
                    {
                        ((IMethodEntryDecorator)ITraceLogCallDecorator.Value).OnEntry(callInformation1);
                        presentation.Windows[ACTIVE_WINDOW_INDEX].Activate();
                    }
                    catch (Exception ex)
                    {
                        bool handled = ((IExceptionHandlerDecorator)ITraceLogCallDecorator.Value).OnException(callInformation1, ex);
                        {
                            if (!handled)
                            {
                                throw;
                            }
                        }
                    }
                    ((IMethodExitWithReturnValueDecorator)ITraceLogCallDecorator.Value).OnExit(callInformation1, null);

                });
            }
            catch (Exception ex)
            {
                bool handled = ((IExceptionHandlerDecorator)ITraceLogCallDecorator.Value).OnException(callInformation, ex);
                {
                    if (!handled)
                    {
                        throw;
                    }
                }
            }
            ((IMethodExitWithReturnValueDecorator)ITraceLogCallDecorator.Value).OnExit(callInformation, null);
        }

        /// <summary>
        /// Never reports a conflict. currentPosition echoes the settings position,
        /// hasInvalidStampPosition stays false and the result is false. For example, passing a
        /// settings location returns false with that same location in currentPosition.
        /// </summary>
        public bool HasStampLocationConflict(StampLocation stampPositionInSettings, out StampLocation currentPosition, out bool hasInvalidStampPosition)
        {
            // The out parameters must be assigned before they can be read into the argument array
            // below.
            currentPosition = default(StampLocation);
            hasInvalidStampPosition = false;
            bool result = false;
            // The argument array records the out parameters as they stand here, before the body
            // assigns them.
            CallInformation callInformation = new CallInformation
            {
                Instance = this,
                Method = MethodBase.GetCurrentMethod(),
                MethodArguments = new object[] { stampPositionInSettings, currentPosition, hasInvalidStampPosition }
            };
            try
            {
                ((IMethodEntryDecorator)ITraceLogCallDecorator.Value).OnEntry(callInformation);
                currentPosition = stampPositionInSettings;
                hasInvalidStampPosition = false;
                result = false;
            }
            catch (Exception ex)
            {
                bool handled = ((IExceptionHandlerDecorator)ITraceLogCallDecorator.Value).OnException(callInformation, ex);
                {
                    if (!handled)
                    {
                        throw;
                    }
                }
            }
            ((IMethodExitWithReturnValueDecorator)ITraceLogCallDecorator.Value).OnExit(callInformation, result);
            return result;
        }

        public override bool IsNew
        {
            get
            {
                // Path is empty only while the presentation has never been saved to a file.
                return string.IsNullOrEmpty(presentation.Path);
            }
        }

        public override bool IsReadOnly
        {
            get
            {
                // Only msoTrue counts as read-only, so msoFalse and any other tri-state value read
                // as writable.
                return presentation.ReadOnly == MsoTriState.msoTrue;
            }
            protected set
            {
                // The setter is protected, and it throws, so derived code cannot override
                // PowerPoint's own read-only state.
                throw new InvalidOperationException();
            }
        }

        public override bool HasChanges
        {
            get
            {
                // Inverts PowerPoint's Saved flag. msoTrue reads as no changes, and any other
                // value reads as having changes.
                return !(presentation.Saved == MsoTriState.msoTrue);
            }
            set
            {
                // Setting true clears Saved, so the presentation counts as modified. Setting false
                // marks it saved, so closing it loses nothing without a prompt.
                presentation.Saved = value ? MsoTriState.msoFalse : MsoTriState.msoTrue;
            }
        }

        public override string FileName
        {
            get
            {
                // FullName is normalized before being returned, so callers compare paths in one
                // form.
                return FileNameNormalization.GetFullPath(presentation.FullName);
            }
            protected set
            {
                throw new InvalidOperationException();
            }
        }

        /// <summary>
        /// Only traces. No stamp is applied to the presentation.
        /// </summary>
        public override void SetStamp(StampInfo stampInfo)
        {
            CallInformation callInformation = new CallInformation
            {
                Instance = this,
                Method = MethodBase.GetCurrentMethod(),
                MethodArguments = new object[] { stampInfo }
            };
            try
            {
                ((IMethodEntryDecorator)ITraceLogCallDecorator.Value).OnEntry(callInformation);
            }
            catch (Exception ex)
            {
                bool handled = ((IExceptionHandlerDecorator)ITraceLogCallDecorator.Value).OnException(callInformation, ex);
                {
                    if (!handled)
                    {
                        throw;
                    }
                }
            }
            ((IMethodExitWithReturnValueDecorator)ITraceLogCallDecorator.Value).OnExit(callInformation, null);
        }

        public override void Close()
        {
            CallInformation callInformation = new CallInformation
            {
                Instance = this,
                Method = MethodBase.GetCurrentMethod(),
                MethodArguments = new object[] { }
            };
            try
            {
                ((IMethodEntryDecorator)ITraceLogCallDecorator.Value).OnEntry(callInformation);
                // PowerPoint closes the presentation without prompting to save. After this, the
                // presentation field refers to a closed object.
                presentation.Close();
            }
            catch (Exception ex)
            {
                bool handled = ((IExceptionHandlerDecorator)ITraceLogCallDecorator.Value).OnException(callInformation, ex);
                {
                    if (!handled)
                    {
                        throw;
                    }
                }
            }
            ((IMethodExitWithReturnValueDecorator)ITraceLogCallDecorator.Value).OnExit(callInformation, null);
        }

        /// <summary>
        /// Activates the presentation first, so the built-in Save As command runs against its
        /// window. Then it runs that command inside a retry. The result is always false, whatever
        /// the user does in the dialog.
        /// </summary>
        public bool OpenStandardSaveDialog()
        {
            bool result = false;
            CallInformation callInformation = new CallInformation
            {
                Instance = this,
                Method = MethodBase.GetCurrentMethod(),
                MethodArguments = new object[] { }
            };
            try
            {
                ((IMethodEntryDecorator)ITraceLogCallDecorator.Value).OnEntry(callInformation);
                // Activate has its own tracing and retry. An unhandled failure there reaches this
                // method's outer catch before the dialog is requested.
                Activate();
                ComRetryLaterInterceptionBehavior.Retry(() =>
                {
                    CallInformation callInformation1 = new CallInformation()
                    {
                        Instance = this,
                        Method = MethodBase.GetCurrentMethod(),
                        MethodArguments = new object[] { }
                    };
                    try
                    {
                        ((IMethodEntryDecorator)ITraceLogCallDecorator.Value).OnEntry(callInformation1);
                        presentation.Application.CommandBars.ExecuteMso(SAVE_AS_COMMAND);
                    }
                    catch (Exception ex)
                    {
                        bool handled = ((IExceptionHandlerDecorator)ITraceLogCallDecorator.Value).OnException(callInformation1, ex);
                        {
                            if (!handled)
                            {
                                throw;
                            }
                        }
                    }
                    ((IMethodExitWithReturnValueDecorator)ITraceLogCallDecorator.Value).OnExit(callInformation1, null);

                });
                // The dialog's outcome is not read back, so false is returned even after a
                // successful save.
                result = false;
            }
            catch (Exception ex)
            {
                bool handled = ((IExceptionHandlerDecorator)ITraceLogCallDecorator.Value).OnException(callInformation, ex);
                {
                    if (!handled)
                    {
                        throw;
                    }
                }
            }
            ((IMethodExitWithReturnValueDecorator)ITraceLogCallDecorator.Value).OnExit(callInformation, result);
            return result;
        }

        public override bool HasContentProtection
        {
            // Content protection is always reported as absent for presentations.
            get { return false; }
        }

        public bool IsConvertedFromFormat97
        {
            // Always false for presentations.
            get { return false; }
        }

        public CompareDocumentsData CompareDocumentsData
        {
            get
            {
                // Always null, so callers must handle a missing comparison payload.
                return null;
            }
        }

        /// <summary>
        /// Only traces. Nothing is saved, and neither argument is used beyond the trace record.
        /// </summary>
        public void SaveDocumentWithoutReopening(string fileName, DocumentTypeFilterItem fileFormat)
        {
            CallInformation callInformation = new CallInformation
            {
                Instance = this,
                Method = MethodBase.GetCurrentMethod(),
                MethodArguments = new object[] { fileName, fileFormat }
            };
            try
            {
                ((IMethodEntryDecorator)ITraceLogCallDecorator.Value).OnEntry(callInformation);
            }
            catch (Exception ex)
            {
                bool handled = ((IExceptionHandlerDecorator)ITraceLogCallDecorator.Value).OnException(callInformation, ex);
                {
                    if (!handled)
                    {
                        throw;
                    }
                }
            }
            ((IMethodExitWithReturnValueDecorator)ITraceLogCallDecorator.Value).OnExit(callInformation, null);
        }

        /// <summary>
        /// Only export formats act here, because a plain SaveAs has already rebound the open
        /// presentation to the new file. fileFormat is not null-checked here as it is in SaveAs, so
        /// a null throws and goes to the exception decorator.
        /// </summary>
        public override void ReopenDocumentIfExported(string fileName, DocumentTypeFilterItem fileFormat)
        {
            CallInformation callInformation = new CallInformation
            {
                Instance = this,
                Method = MethodBase.GetCurrentMethod(),
                MethodArguments = new object[] { fileName, fileFormat }
            };
            try
            {
                ((IMethodEntryDecorator)ITraceLogCallDecorator.Value).OnEntry(callInformation);
                if (fileFormat.IsExport)
                {
                    // Marking the presentation saved first records its state as clean before the
                    // close. The order matters, because once Close runs the field can no longer be
                    // used.
                    presentation.Saved = MsoTriState.msoTrue;
                    presentation.Close();
                    // The exported file at fileName is handed to the inherited opener after the
                    // original has been closed.
                    OpenExportedDocumentSafe(fileName);
                }
            }
            catch (Exception ex)
            {
                bool handled = ((IExceptionHandlerDecorator)ITraceLogCallDecorator.Value).OnException(callInformation, ex);
                {
                    if (!handled)
                    {
                        throw;
                    }
                }
            }
            ((IMethodExitWithReturnValueDecorator)ITraceLogCallDecorator.Value).OnExit(callInformation, null);
        }

        /// <summary>
        /// Returns true unless OnEntry throws and the decorator handles it, in which case result
        /// keeps its initial false.
        /// </summary>
        public bool IsInVisibleMode()
        {
            bool result = false;
            CallInformation callInformation = new CallInformation
            {
                Instance = this,
                Method = MethodBase.GetCurrentMethod(),
                MethodArguments = new object[] { }
            };
            try
            {
                ((IMethodEntryDecorator)ITraceLogCallDecorator.Value).OnEntry(callInformation);
                result = true;
            }
            catch (Exception ex)
            {
                bool handled = ((IExceptionHandlerDecorator)ITraceLogCallDecorator.Value).OnException(callInformation, ex);
                {
                    if (!handled)
                    {
                        throw;
                    }
                }
            }
            ((IMethodExitWithReturnValueDecorator)ITraceLogCallDecorator.Value).OnExit(callInformation, result);
            return result;
        }

        /// <summary>
        /// SaveCopyAs writes a copy to filePath and leaves the open presentation on its current
        /// path. Any failure of that call is logged and turned into false. Only exceptions from
        /// OnEntry reach the decorator's handler.
        /// </summary>
        public bool Copy(string filePath)
        {
            bool result = false;
            CallInformation callInformation = new CallInformation
            {
                Instance = this,
                Method = MethodBase.GetCurrentMethod(),
                MethodArguments = new object[] { filePath }
            };
            try
            {
                ((IMethodEntryDecorator)ITraceLogCallDecorator.Value).OnEntry(callInformation);
                try
                {
                    presentation.SaveCopyAs(filePath, PpSaveAsFileType.ppSaveAsDefault, MsoTriState.msoTriStateMixed);
                    result = true;
                }
                catch (Exception ex)
                {
                    // The exception is logged here and not rethrown, so callers see only the false
                    // result.
                    ExceptionLogger.Log(ex, true, false);
                    result = false;
                }
            }
            catch (Exception ex)
            {
                bool handled = ((IExceptionHandlerDecorator)ITraceLogCallDecorator.Value).OnException(callInformation, ex);
                {
                    if (!handled)
                    {
                        throw;
                    }
                }
            }
            ((IMethodExitWithReturnValueDecorator)ITraceLogCallDecorator.Value).OnExit(callInformation, result);
            return result;
        }

        /// <summary>
        /// This explicit implementation is reachable only through an IOfficeDocument reference. It
        /// adds tracing around the base check.
        /// </summary>
        bool IOfficeDocument.IsEmbedded()
        {
            bool result = false;
            CallInformation callInformation = new CallInformation
            {
                Instance = this,
                Method = MethodBase.GetCurrentMethod(),
                MethodArguments = new object[] { }
            };
            try
            {
                ((IMethodEntryDecorator)ITraceLogCallDecorator.Value).OnEntry(callInformation);
                result = base.IsEmbedded();
            }
            catch (Exception ex)
            {
                bool handled = ((IExceptionHandlerDecorator)ITraceLogCallDecorator.Value).OnException(callInformation, ex);
                {
                    if (!handled)
                    {
                        throw;
                    }
                }
            }
            ((IMethodExitWithReturnValueDecorator)ITraceLogCallDecorator.Value).OnExit(callInformation, result);
            return result;
        }
        #endregion

        #region Public Constructors

        /// <summary>
        /// The base constructor receives the raw presentation, while this class keeps a wrapped
        /// one. The null guard runs only after the base constructor has already received the
        /// argument.
        /// </summary>
        public PowerPointDocument(PowerPoint.Presentation presentation, IExceptionLogger exceptionLogger, IProcessesHelper processesHelper, bool protectedView)
            : base(presentation, exceptionLogger, processesHelper)
        {
            Guard.ArgumentNotNull(presentation, nameof(presentation));
            // Every member of this class uses this wrapped instance, not the raw object handed to
            // the base class.
            this.presentation = ComRetryLaterWrapper<Microsoft.Office.Interop.PowerPoint.Presentation>.Wrap(presentation);
            IsOpenedInProtectedView = protectedView;
        }

        /// <summary>
        /// Set once in the constructor and not changed afterwards.
        /// </summary>
        public bool IsOpenedInProtectedView { get; private set; }

        /// <summary>
        /// Only name is forwarded. identifier and versionLabel appear only in the trace record. The
        /// forwarded call is traced a second time, nested inside this one.
        /// </summary>
        public void SetTitle(string name, string identifier, string versionLabel)
        {
            CallInformation callInformation = new CallInformation
            {
                Instance = this,
                Method = MethodBase.GetCurrentMethod(),
                MethodArguments = new object[] { name, identifier, versionLabel }
            };
            try
            {
                ((IMethodEntryDecorator)ITraceLogCallDecorator.Value).OnEntry(callInformation);
                SetTitle(name);
            }
            catch (Exception ex)
            {
                bool handled = ((IExceptionHandlerDecorator)ITraceLogCallDecorator.Value).OnException(callInformation, ex);
                {
                    if (!handled)
                    {
                        throw;
                    }
                }
            }
            ((IMethodExitWithReturnValueDecorator)ITraceLogCallDecorator.Value).OnExit(callInformation, null);
        }

        /// <summary>
        /// Only traces. The title is not applied to the presentation.
        /// </summary>
        public void SetTitle(string title)
        {
            CallInformation callInformation = new CallInformation
            {
                Instance = this,
                Method = MethodBase.GetCurrentMethod(),
                MethodArguments = new object[] { title }
            };
            try
            {
                ((IMethodEntryDecorator)ITraceLogCallDecorator.Value).OnEntry(callInformation);
            }
            catch (Exception ex)
            {
                bool handled = ((IExceptionHandlerDecorator)ITraceLogCallDecorator.Value).OnException(callInformation, ex);
                {
                    if (!handled)
                    {
                        throw;
                    }
                }
            }
            ((IMethodExitWithReturnValueDecorator)ITraceLogCallDecorator.Value).OnExit(callInformation, null);
        }

        /// <summary>
        /// Adds and removes handlers without a lock. Each pass reads the current delegate, builds
        /// the new list and installs it only if the field still holds what was read; otherwise it
        /// loops with the fresh value. For example, if two threads add at once, the loser retries
        /// on top of the winner's list, so neither handler is dropped.
        /// </summary>
        public event EventHandler<NDPageSettingsConflictEventArgs> PageSettingsConflict
        {
            add
            {
                CallInformation callInformation = new CallInformation
                {
                    Instance = this,
                    Method = MethodBase.GetCurrentMethod(),
                    MethodArguments = new object[] { value }
                };
                try
                {
                    ((IMethodEntryDecorator)ITraceLogCallDecorator.Value).OnEntry(callInformation);
                    EventHandler<NDPageSettingsConflictEventArgs> current = pageSettingsConflict;
                    EventHandler<NDPageSettingsConflictEventArgs> previous;
                    do
                    {
                        previous = current;
                        // Combining onto a null field yields just value, so the first subscriber
                        // becomes the whole list.
                        var combined = (EventHandler<NDPageSettingsConflictEventArgs>)Delegate.Combine(previous, value);
                        current = Interlocked.CompareExchange(ref pageSettingsConflict, combined, previous);
                    }
                    while (!ReferenceEquals(current, previous));
                }
                catch (Exception ex)
                {
                    bool handled = ((IExceptionHandlerDecorator)ITraceLogCallDecorator.Value).OnException(callInformation, ex);
                    {
                        if (!handled)
                        {
                            throw;
                        }
                    }
                }
                ((IMethodExitWithReturnValueDecorator)ITraceLogCallDecorator.Value).OnExit(callInformation, null);
            }
            remove
            {
                CallInformation callInformation = new CallInformation
                {
                    Instance = this,
                    Method = MethodBase.GetCurrentMethod(),
                    MethodArguments = new object[] { value }
                };
                try
                {
                    ((IMethodEntryDecorator)ITraceLogCallDecorator.Value).OnEntry(callInformation);
                    EventHandler<NDPageSettingsConflictEventArgs> current = pageSettingsConflict;
                    EventHandler<NDPageSettingsConflictEventArgs> previous;
                    do
                    {
                        previous = current;
                        // Removing the last handler yields null. Removing a handler that is not
                        // present returns the same list, so the exchange succeeds on the first
                        // pass.
                        var remaining = (EventHandler<NDPageSettingsConflictEventArgs>)Delegate.Remove(previous, value);
                        current = Interlocked.CompareExchange(ref pageSettingsConflict, remaining, previous);
                    }
                    while (!ReferenceEquals(current, previous));
                }
                catch (Exception ex)
                {
                    bool handled = ((IExceptionHandlerDecorator)ITraceLogCallDecorator.Value).OnException(callInformation, ex);
                    {
                        if (!handled)
                        {
                            throw;
                        }
                    }
                }
                ((IMethodExitWithReturnValueDecorator)ITraceLogCallDecorator.Value).OnExit(callInformation, null);
            }
        }

        /// <summary>
        /// Only traces. No recent-files entry is touched.
        /// </summary>
        public void DeleteFromMru()
        {
            CallInformation callInformation = new CallInformation
            {
                Instance = this,
                Method = MethodBase.GetCurrentMethod(),
                MethodArguments = new object[] { }
            };
            try
            {
                ((IMethodEntryDecorator)ITraceLogCallDecorator.Value).OnEntry(callInformation);
            }
            catch (Exception ex)
            {
                bool handled = ((IExceptionHandlerDecorator)ITraceLogCallDecorator.Value).OnException(callInformation, ex);
                {
                    if (!handled)
                    {
                        throw;
                    }
                }
            }
            ((IMethodExitWithReturnValueDecorator)ITraceLogCallDecorator.Value).OnExit(callInformation, null);
        }

        #endregion Public Constructors
        #region Private Fields
        /// <summary>
        /// Built-in control identifier passed to ExecuteMso to open PowerPoint's Save As dialog.
        /// </summary>
        private const string SAVE_AS_COMMAND = "FileSaveAs";
        /// <summary>
        /// Holds the wrapped presentation from the constructor. It is readonly, so one instance
        /// serves the whole lifetime of this document.
        /// </summary>
        private readonly PowerPoint.Presentation presentation;
        /// <summary>
        /// Backing delegate for PageSettingsConflict. It is null when there are no subscribers and
        /// is replaced only through the compare-and-swap loops.
        /// </summary>
        private EventHandler<NDPageSettingsConflictEventArgs> pageSettingsConflict;

        /// <summary>
        /// Office collections are 1-based, so index 1 is the first window of the presentation.
        /// </summary>
        private const int ACTIVE_WINDOW_INDEX = 1;
        /// <summary>
        /// Static and lazy, so the decorator is created on first use and shared by all instances.
        /// Lazy's default mode runs the factory once even when first accessed from several threads.
        /// Each call site casts Value to the hook interface it needs.
        /// </summary>
        private static Lazy<ITraceLogCallDecorator> ITraceLogCallDecorator = new Lazy<ITraceLogCallDecorator>(DecoratorFactories.DefaultFactory.GetDecorator<ITraceLogCallDecorator>);

        #endregion Private Fields
    }
}
