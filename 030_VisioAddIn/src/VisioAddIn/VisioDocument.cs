/*
 * Wraps an open Visio document so the add-in can save, export, copy, activate and query it through
 * the shared office-document contract. Each public member follows one tracing pattern: it fills a
 * CallInformation with the instance, the method and its arguments, and calls OnEntry on a shared
 * trace decorator. If the body throws, OnException decides whether to rethrow or to swallow the
 * exception, and OnExit then runs with the result. Most document calls go through a retry-on-busy
 * wrapper around the COM document. Window lookups collect every COM object they touch into a list
 * that the caller releases in a finally block.
 */
using Microsoft.Office.Interop.Visio;
using Microsoft.VisualStudio.OLE.Interop;
using ZentaNor.Client.AddIn;
using ZentaNor.Client.Common.Contracts.Enums;
using ZentaNor.Client.Common.Contracts.Infrastructure;
using ZentaNor.Client.Common.Contracts.Interfaces;
using ZentaNor.Client.Common.Contracts.Models;
using ZentaNor.Client.Common.Helpers;
using ZentaNor.Client.VisioAddIn.Extensions;
using ZentaNor.Decorators.Contract;
using System;
using System.Collections.Generic;

namespace ZentaNor.Client.VisioAddIn
{
    /// <summary>
    /// Adapts a Visio Document to BaseOfficeDocument and IOfficeDocument, reading and writing the
    /// document's Path, ReadOnly, Saved and FullName members through the wrapped COM object.
    /// </summary>
    public class VisioDocument : BaseOfficeDocument, IOfficeDocument
    {
        /// <summary>
        /// COM document wrapped by ComRetryLaterWrapper; almost every call on the Visio document
        /// goes through this field.
        /// </summary>
        private readonly Document document;
        /// <summary>
        /// Raw document as passed to the constructor; Copy casts this object, not the wrapper, to
        /// IPersistFile.
        /// </summary>
        private readonly Document unwrappedDocument;

        /// <summary>
        /// Releases the COM objects gathered by GetDocumentWindow once Activate and IsInVisibleMode
        /// are done with them.
        /// </summary>
        private readonly IMarshalWrapper marshalWrapper;

        /// <summary>
        /// Delegate chain behind the PageSettingsConflict event, changed only through the lock-free
        /// add and remove accessors.
        /// </summary>
        private EventHandler<NDPageSettingsConflictEventArgs> pageSettingsConflict;

        /// <summary>
        /// Null-checks the document before wrapping it and keeps both the wrapped and the raw
        /// reference; the protected-view flag is stored as given.
        /// </summary>
        public VisioDocument(
            Document document,
            IExceptionLogger exceptionLogger,
            IMarshalWrapper marshalWrapper,
            IProcessesHelper processesHelper,
            bool protectedView)
            : base(document, exceptionLogger, processesHelper)
        {
            Guard.ArgumentNotNull(document, nameof(document));

            // Later Save, Close, SaveAs and property reads go through this wrapper rather than
            // straight to COM.
            this.document = ComRetryLaterWrapper<Document>.Wrap(document);
            unwrappedDocument = document;
            this.marshalWrapper = marshalWrapper;
            IsOpenedInProtectedView = protectedView;
        }

        /// <summary>
        /// Set once from the constructor argument; the private setter is not used anywhere else in
        /// this class.
        /// </summary>
        public bool IsOpenedInProtectedView { get; private set; }

        /// <summary>
        /// Records all three arguments in its own trace entry, then calls SetTitle(string) with the
        /// name, which makes its own nested trace entry.
        /// </summary>
        public void SetTitle(string name, string identifier, string versionLabel)
        {
            {
                var __callInfo = new global::DecoratorAddin.Decorators.CallInformation();
                __callInfo.Instance = this;
                __callInfo.Method = System.Reflection.MethodInfo.GetCurrentMethod();
                __callInfo.MethodArguments = new object[] {
                                                              name,
                                                              identifier,
                                                              versionLabel
                    };

                // Tracing pattern used throughout: if OnException returns false the exception is
                // rethrown and OnExit never runs. If it returns true the exception is swallowed,
                // OnExit still runs, and any return value stays at its default.
                try
                {
                    VisioDocument.ITraceLogCallDecorator.Value.OnEntry(__callInfo);
                    {
                        SetTitle(name);
                    }
                }
                catch (Exception __ex)
                {
                    bool __result = VisioDocument.ITraceLogCallDecorator.Value.OnException(__callInfo, __ex);

                    if (!__result)
                    {
                        throw;
                    }
                }

                // Runs only after a normal finish or a swallowed exception; void members pass null
                // as the result.
                VisioDocument.ITraceLogCallDecorator.Value.OnExit(__callInfo, null);
            }
        }

        public void SetTitle(string title)
        {
            {
                var __callInfo = new global::DecoratorAddin.Decorators.CallInformation();
                __callInfo.Instance = this;
                __callInfo.Method = System.Reflection.MethodInfo.GetCurrentMethod();
                __callInfo.MethodArguments = new object[] {
                                                              title
                    };

                try
                {
                    VisioDocument.ITraceLogCallDecorator.Value.OnEntry(__callInfo);
                }
                catch (Exception __ex)
                {
                    bool __result = VisioDocument.ITraceLogCallDecorator.Value.OnException(__callInfo, __ex);

                    if (!__result)
                    {
                        throw;
                    }
                }

                VisioDocument.ITraceLogCallDecorator.Value.OnExit(__callInfo, null);
            }
        }

        /// <summary>
        /// Subscribing and unsubscribing are traced like methods, and the handler being added or
        /// removed is recorded as the single argument.
        /// </summary>
        public event EventHandler<NDPageSettingsConflictEventArgs> PageSettingsConflict
        {
            add
            {
                {
                    var __callInfo = new global::DecoratorAddin.Decorators.CallInformation();
                    __callInfo.Instance = this;
                    __callInfo.Method = System.Reflection.MethodInfo.GetCurrentMethod();
                    __callInfo.MethodArguments = new object[] {
                                                                  value
                        };

                    try
                    {
                        VisioDocument.ITraceLogCallDecorator.Value.OnEntry(__callInfo);
                        // Snapshot of the current chain; the loop below retries until no other
                        // thread has replaced the field in between.
                        EventHandler<NDPageSettingsConflictEventArgs> eventHandler = pageSettingsConflict;
                        EventHandler<NDPageSettingsConflictEventArgs> comparand;

                        do
                        {
                            comparand = eventHandler;
                            // Delegate.Combine with a null value returns the existing chain
                            // unchanged, so adding null leaves subscriptions as they were.
                            var combinedHandler = (EventHandler<NDPageSettingsConflictEventArgs>)Delegate.Combine(comparand, value);
                            // CompareExchange writes the combined chain only if the field still
                            // holds the snapshot and returns the value it found. A mismatch sends
                            // the loop round again with the newer chain.
                            eventHandler = System.Threading.Interlocked.CompareExchange(ref pageSettingsConflict,
                                                                                        combinedHandler, comparand);
                        } while (eventHandler != comparand);
                    }
                    catch (Exception __ex)
                    {
                        bool __result = VisioDocument.ITraceLogCallDecorator.Value.OnException(__callInfo, __ex);

                        if (!__result)
                        {
                            throw;
                        }
                    }

                    VisioDocument.ITraceLogCallDecorator.Value.OnExit(__callInfo, null);
                }
            }
            remove
            {
                {
                    var __callInfo = new global::DecoratorAddin.Decorators.CallInformation();
                    __callInfo.Instance = this;
                    __callInfo.Method = System.Reflection.MethodInfo.GetCurrentMethod();
                    __callInfo.MethodArguments = new object[] {
                                                                  value
                        };

                    try
                    {
                        VisioDocument.ITraceLogCallDecorator.Value.OnEntry(__callInfo);
                        EventHandler<NDPageSettingsConflictEventArgs> eventHandler = pageSettingsConflict;
                        EventHandler<NDPageSettingsConflictEventArgs> comparand;

                        do
                        {
                            comparand = eventHandler;
                            // Delegate.Remove drops the last occurrence of the handler; removing
                            // one that is not subscribed returns the chain unchanged.
                            var remainingHandler = (EventHandler<NDPageSettingsConflictEventArgs>)Delegate.Remove(comparand, value);
                            // Same compare-and-swap retry as the add accessor, so concurrent
                            // unsubscribes are not lost.
                            eventHandler = System.Threading.Interlocked.CompareExchange(ref pageSettingsConflict,
                                                                                        remainingHandler, comparand);
                        } while (eventHandler != comparand);
                    }
                    catch (Exception __ex)
                    {
                        bool __result = VisioDocument.ITraceLogCallDecorator.Value.OnException(__callInfo, __ex);

                        if (!__result)
                        {
                            throw;
                        }
                    }

                    VisioDocument.ITraceLogCallDecorator.Value.OnExit(__callInfo, null);
                }
            }
        }

        public void DeleteFromMru()
        {
            {
                var __callInfo = new global::DecoratorAddin.Decorators.CallInformation();
                __callInfo.Instance = this;
                __callInfo.Method = System.Reflection.MethodInfo.GetCurrentMethod();
                __callInfo.MethodArguments = new object[] { };

                try
                {
                    VisioDocument.ITraceLogCallDecorator.Value.OnEntry(__callInfo);
                }
                catch (Exception __ex)
                {
                    bool __result = VisioDocument.ITraceLogCallDecorator.Value.OnException(__callInfo, __ex);

                    if (!__result)
                    {
                        throw;
                    }
                }

                VisioDocument.ITraceLogCallDecorator.Value.OnExit(__callInfo, null);
            }
        }

        /// <summary>
        /// Saves to the document's current location through the retry wrapper, then reports the
        /// exit to the tracer.
        /// </summary>
        public override void Save()
        {
            {
                var __callInfo = new global::DecoratorAddin.Decorators.CallInformation();
                __callInfo.Instance = this;
                __callInfo.Method = System.Reflection.MethodInfo.GetCurrentMethod();
                __callInfo.MethodArguments = new object[] { };

                try
                {
                    VisioDocument.ITraceLogCallDecorator.Value.OnEntry(__callInfo);
                    document.Save();
                }
                catch (Exception __ex)
                {
                    bool __result = VisioDocument.ITraceLogCallDecorator.Value.OnException(__callInfo, __ex);

                    if (!__result)
                    {
                        throw;
                    }
                }

                VisioDocument.ITraceLogCallDecorator.Value.OnExit(__callInfo, null);
            }
        }

        /// <summary>
        /// Picks one of three save paths from the format descriptor: fixed-format export,
        /// single-page export, or a plain save. A null fileFormat falls through to the plain save.
        /// </summary>
        public override void SaveAs(string fileName, DocumentTypeFilterItem fileFormat, BookmarksType? bookmarksType)
        {
            {
                var __callInfo = new global::DecoratorAddin.Decorators.CallInformation();
                __callInfo.Instance = this;
                __callInfo.Method = System.Reflection.MethodInfo.GetCurrentMethod();
                __callInfo.MethodArguments = new object[] {
                                                              fileName,
                                                              fileFormat,
                                                              bookmarksType
                    };

                try
                {
                    VisioDocument.ITraceLogCallDecorator.Value.OnEntry(__callInfo);

                    // IsExport set on the descriptor means a fixed-format export; the descriptor's
                    // SaveAsType is cast to VisFixedFormatTypes.
                    if (fileFormat?.IsExport == true)
                    {
                        // The arguments, in order, are the output format, the file name, screen
                        // intent and the whole document (pages 1 to -1). Then come colour kept,
                        // background included, document properties included, structure tags
                        // included, no ISO 19005-1 conformance and no extension class.
                        document.ExportAsFixedFormat(
                                                     (VisFixedFormatTypes)fileFormat.SaveAsType,
                                                     fileName,
                                                     VisDocExIntent.visDocExIntentScreen,
                                                     VisPrintOutRange.visPrintAll,
                                                     1,
                                                     -1,
                                                     false,
                                                     true,
                                                     true,
                                                     true,
                                                     false,
                                                     Type.Missing);
                    }
                    else if (fileFormat != null && fileFormat.IsPageExportExtension())
                    {
                        // Only the page active in the Visio application is written, not the whole
                        // drawing.
                        document.Application.ActivePage.Export(fileName);

                        // The exported file is passed to the base-class helper right after writing
                        // it.
                        OpenExportedDocumentSafe(fileName);
                    }
                    else
                    {
                        // Plain save under the new name through the retry wrapper, so the document
                        // now refers to fileName.
                        document.SaveAs(fileName);
                    }
                }
                catch (Exception __ex)
                {
                    bool __result = VisioDocument.ITraceLogCallDecorator.Value.OnException(__callInfo, __ex);

                    if (!__result)
                    {
                        throw;
                    }
                }

                VisioDocument.ITraceLogCallDecorator.Value.OnExit(__callInfo, null);
            }
        }

        /// <summary>
        /// Brings the window showing this document to the front; if no window matches, nothing is
        /// activated and no error is raised.
        /// </summary>
        public override void Activate()
        {
            {
                var __callInfo = new global::DecoratorAddin.Decorators.CallInformation();
                __callInfo.Instance = this;
                __callInfo.Method = System.Reflection.MethodInfo.GetCurrentMethod();
                __callInfo.MethodArguments = new object[] { };

                try
                {
                    VisioDocument.ITraceLogCallDecorator.Value.OnEntry(__callInfo);
                    // Collects every COM object touched during the lookup so they can all be
                    // released together, even if activation throws.
                    var objectsToRelease = new List<object>();

                    try
                    {
                        var window = GetDocumentWindow(objectsToRelease);
                        // The matching window is also already in the list from GetDocumentWindow,
                        // so it can appear twice; a null here is added when nothing matched.
                        objectsToRelease.Add(window);

                        if (window != null)
                        {
                            window.Activate();
                        }
                    }
                    finally
                    {
                        // Runs after Activate succeeds or fails, so the windows collection, each
                        // visited window and its document are handed to ReleaseComObjects either
                        // way.
                        marshalWrapper.ReleaseComObjects(objectsToRelease, true);
                    }
                }
                catch (Exception __ex)
                {
                    bool __result = VisioDocument.ITraceLogCallDecorator.Value.OnException(__callInfo, __ex);

                    if (!__result)
                    {
                        throw;
                    }
                }

                VisioDocument.ITraceLogCallDecorator.Value.OnExit(__callInfo, null);
            }
        }

        /// <summary>
        /// Reports no conflict: currentPosition echoes the requested position, the invalid-position
        /// flag is false and the result is false.
        /// </summary>
        public bool HasStampLocationConflict(StampLocation stampPositionInSettings, out StampLocation currentPosition, out bool hasInvalidStampPosition)
        {
            {
                currentPosition = default(StampLocation);
                hasInvalidStampPosition = default(bool);
                bool __result = default(bool);

                var __callInfo = new global::DecoratorAddin.Decorators.CallInformation();
                __callInfo.Instance = this;
                __callInfo.Method = System.Reflection.MethodInfo.GetCurrentMethod();
                // The out parameters are recorded for tracing while they still hold their default
                // values, before the body assigns them.
                __callInfo.MethodArguments = new object[] {
                                                              stampPositionInSettings,
                                                              currentPosition,
                                                              hasInvalidStampPosition
                    };

                try
                {
                    VisioDocument.ITraceLogCallDecorator.Value.OnEntry(__callInfo);
                    currentPosition = stampPositionInSettings;
                    hasInvalidStampPosition = false;
                    __result = false;
                }
                catch (Exception __ex)
                {
                    bool __handled = VisioDocument.ITraceLogCallDecorator.Value.OnException(__callInfo, __ex);

                    if (!__handled)
                    {
                        throw;
                    }
                }

                VisioDocument.ITraceLogCallDecorator.Value.OnExit(__callInfo, __result);

                return __result;
            }
        }

        /// <summary>
        /// A document that has never been saved has no Path, so an empty or null Path counts as
        /// new.
        /// </summary>
        public override bool IsNew => string.IsNullOrEmpty(document.Path);

        public override bool IsReadOnly
        {
            // Visio reports a true boolean as -1, so only that value counts as read-only; the
            // setter always throws.
            get => document.ReadOnly == -1;
            protected set => throw new InvalidOperationException();
        }

        public override bool HasChanges
        {
            // HasChanges is the inverse of Saved; setting it to false marks the document as saved,
            // and setting it to true marks it as changed.
            get => !document.Saved;
            set => document.Saved = !value;
        }

        public override string FileName
        {
            // Normalizes Visio's FullName through FileNameNormalization; the protected setter
            // always throws.
            get => FileNameNormalization.GetFullPath(document.FullName);
            protected set => throw new InvalidOperationException();
        }

        /// <summary>
        /// Traced call with the stamp information as its only argument; the body contains no
        /// document operation.
        /// </summary>
        public override void SetStamp(StampInfo stampInfo)
        {
            {
                var __callInfo = new global::DecoratorAddin.Decorators.CallInformation();
                __callInfo.Instance = this;
                __callInfo.Method = System.Reflection.MethodInfo.GetCurrentMethod();
                __callInfo.MethodArguments = new object[] {
                                                              stampInfo
                    };

                try
                {
                    VisioDocument.ITraceLogCallDecorator.Value.OnEntry(__callInfo);
                }
                catch (Exception __ex)
                {
                    bool __result = VisioDocument.ITraceLogCallDecorator.Value.OnException(__callInfo, __ex);

                    if (!__result)
                    {
                        throw;
                    }
                }

                VisioDocument.ITraceLogCallDecorator.Value.OnExit(__callInfo, null);
            }
        }

        /// <summary>
        /// Closes the document through the retry wrapper; the wrapper object is not released here.
        /// </summary>
        public override void Close()
        {
            {
                var __callInfo = new global::DecoratorAddin.Decorators.CallInformation();
                __callInfo.Instance = this;
                __callInfo.Method = System.Reflection.MethodInfo.GetCurrentMethod();
                __callInfo.MethodArguments = new object[] { };

                try
                {
                    VisioDocument.ITraceLogCallDecorator.Value.OnEntry(__callInfo);
                    document.Close();
                }
                catch (Exception __ex)
                {
                    bool __result = VisioDocument.ITraceLogCallDecorator.Value.OnException(__callInfo, __ex);

                    if (!__result)
                    {
                        throw;
                    }
                }

                VisioDocument.ITraceLogCallDecorator.Value.OnExit(__callInfo, null);
            }
        }

        /// <summary>
        /// Runs the built-in FileSaveAs command with retries while Visio is busy, then always
        /// returns false, even after the dialog has run.
        /// </summary>
        public bool OpenStandardSaveDialog()
        {
            {
                bool __result = default(bool);

                var __callInfo = new global::DecoratorAddin.Decorators.CallInformation();
                __callInfo.Instance = this;
                __callInfo.Method = System.Reflection.MethodInfo.GetCurrentMethod();
                __callInfo.MethodArguments = new object[] { };

                try
                {
                    VisioDocument.ITraceLogCallDecorator.Value.OnEntry(__callInfo);

                    ComRetryLaterInterceptionBehavior.Retry(
                                                            () => document.Application.CommandBars.ExecuteMso("FileSaveAs"));
                    __result = false;
                }
                catch (Exception __ex)
                {
                    bool __handled = VisioDocument.ITraceLogCallDecorator.Value.OnException(__callInfo, __ex);

                    if (!__handled)
                    {
                        throw;
                    }
                }

                VisioDocument.ITraceLogCallDecorator.Value.OnExit(__callInfo, __result);

                return __result;
            }
        }

        /// <summary>
        /// Constant answers: Visio documents here never report content protection, never count as
        /// converted from the 97 format, and never carry compare data.
        /// </summary>
        public override bool HasContentProtection => false;

        public bool IsConvertedFromFormat97 => false;

        public CompareDocumentsData CompareDocumentsData => null;

        /// <summary>
        /// Traced call that records the file name and format; the body contains no save operation.
        /// </summary>
        public void SaveDocumentWithoutReopening(string fileName, DocumentTypeFilterItem fileFormat)
        {
            {
                var __callInfo = new global::DecoratorAddin.Decorators.CallInformation();
                __callInfo.Instance = this;
                __callInfo.Method = System.Reflection.MethodInfo.GetCurrentMethod();
                __callInfo.MethodArguments = new object[] {
                                                              fileName,
                                                              fileFormat
                    };

                try
                {
                    VisioDocument.ITraceLogCallDecorator.Value.OnEntry(__callInfo);
                }
                catch (Exception __ex)
                {
                    bool __result = VisioDocument.ITraceLogCallDecorator.Value.OnException(__callInfo, __ex);

                    if (!__result)
                    {
                        throw;
                    }
                }

                VisioDocument.ITraceLogCallDecorator.Value.OnExit(__callInfo, null);
            }
        }

        /// <summary>
        /// Acts only when the format is a fixed-format export; for other formats or a null format
        /// only the trace calls run.
        /// </summary>
        public override void ReopenDocumentIfExported(string fileName, DocumentTypeFilterItem fileFormat)
        {
            {
                var __callInfo = new global::DecoratorAddin.Decorators.CallInformation();
                __callInfo.Instance = this;
                __callInfo.Method = System.Reflection.MethodInfo.GetCurrentMethod();
                __callInfo.MethodArguments = new object[] {
                                                              fileName,
                                                              fileFormat
                    };

                try
                {
                    VisioDocument.ITraceLogCallDecorator.Value.OnEntry(__callInfo);

                    if (fileFormat?.IsExport == true)
                    {
                        // Marks the document as saved before closing it, so Close treats it as
                        // having no unsaved changes.
                        document.Saved = true;
                        document.Close();

                        // After the close, the exported file is passed to the base-class helper,
                        // so the session moves from the source document to the export.
                        OpenExportedDocumentSafe(fileName);
                    }
                }
                catch (Exception __ex)
                {
                    bool __result = VisioDocument.ITraceLogCallDecorator.Value.OnException(__callInfo, __ex);

                    if (!__result)
                    {
                        throw;
                    }
                }

                VisioDocument.ITraceLogCallDecorator.Value.OnExit(__callInfo, null);
            }
        }

        /// <summary>
        /// Returns the Visible flag of the window showing this document, and treats "no window
        /// found" as visible.
        /// </summary>
        public bool IsInVisibleMode()
        {
            {
                bool __result = default(bool);

                var __callInfo = new global::DecoratorAddin.Decorators.CallInformation();
                __callInfo.Instance = this;
                __callInfo.Method = System.Reflection.MethodInfo.GetCurrentMethod();
                __callInfo.MethodArguments = new object[] { };

                try
                {
                    VisioDocument.ITraceLogCallDecorator.Value.OnEntry(__callInfo);
                    var objectsToRelease = new List<object>();

                    try
                    {
                        var window = GetDocumentWindow(objectsToRelease);
                        objectsToRelease.Add(window);

                        // A null window, meaning no window matched this document's ID, gives true.
                        __result = window?.Visible ?? true;
                    }
                    catch (Exception exception)
                    {
                        // Any failure during the lookup is logged and answered with true, so COM
                        // errors never make the document look hidden.
                        ExceptionLogger.Log(exception, true, false);

                        __result = true;
                    }
                    finally
                    {
                        // Releases the gathered COM objects after success, after a match failure
                        // and after a logged exception.
                        marshalWrapper.ReleaseComObjects(objectsToRelease, true);
                    }
                }
                catch (Exception __ex)
                {
                    bool __handled = VisioDocument.ITraceLogCallDecorator.Value.OnException(__callInfo, __ex);

                    if (!__handled)
                    {
                        throw;
                    }
                }

                VisioDocument.ITraceLogCallDecorator.Value.OnExit(__callInfo, __result);

                return __result;
            }
        }

        /// <summary>
        /// Walks Application.Windows and returns the first window whose document has the same ID as
        /// this document, or null when none matches.
        /// </summary>
        private Window GetDocumentWindow(List<object> objectsToRelease)
        {
            {
                Window __result = null;

                var __callInfo = new global::DecoratorAddin.Decorators.CallInformation();
                __callInfo.Instance = this;
                __callInfo.Method = System.Reflection.MethodInfo.GetCurrentMethod();
                __callInfo.MethodArguments = new object[] {
                                                              objectsToRelease
                    };

                try
                {
                    VisioDocument.ITraceLogCallDecorator.Value.OnEntry(__callInfo);
                    var windows = ComRetryLaterInterceptionBehavior.Retry(() => document.Application.Windows);
                    // Each COM object obtained here goes into the caller's list; the caller owns
                    // releasing them, including the returned window.
                    objectsToRelease.Add(windows);

                    // Every COM access in the loop, including MoveNext and Current, is wrapped in
                    // Retry so a busy Visio is retried instead of failing the lookup.
                    var windowsEnumerator = ComRetryLaterInterceptionBehavior.Retry(() => windows.GetEnumerator());

                    while (ComRetryLaterInterceptionBehavior.Retry(() => windowsEnumerator.MoveNext()))
                    {
                        var currentWindow = ComRetryLaterInterceptionBehavior.Retry(() => (Window)windowsEnumerator.Current);
                        objectsToRelease.Add(currentWindow);

                        var currentWindowDocument = ComRetryLaterInterceptionBehavior.Retry(() => currentWindow.Document);
                        objectsToRelease.Add(currentWindowDocument);

                        // Equals(object, object) compares the boxed ID values, not references. For
                        // example, two documents with ID 3 match, and the loop stops there without
                        // fetching any later windows.
                        if (Equals(currentWindowDocument.ID, document.ID))
                        {
                            __result = currentWindow;
                            break;
                        }
                    }
                }
                catch (Exception __ex)
                {
                    bool __handled = VisioDocument.ITraceLogCallDecorator.Value.OnException(__callInfo, __ex);

                    if (!__handled)
                    {
                        throw;
                    }
                }

                VisioDocument.ITraceLogCallDecorator.Value.OnExit(__callInfo, __result);

                return __result;
            }
        }

        /// <summary>
        /// Writes a copy of the document to filePath through COM IPersistFile; returns false if the
        /// raw document does not implement that interface.
        /// </summary>
        public bool Copy(string filePath)
        {
            {
                bool __result = default(bool);

                var __callInfo = new global::DecoratorAddin.Decorators.CallInformation();
                __callInfo.Instance = this;
                __callInfo.Method = System.Reflection.MethodInfo.GetCurrentMethod();
                __callInfo.MethodArguments = new object[] {
                                                              filePath
                    };

                try
                {
                    VisioDocument.ITraceLogCallDecorator.Value.OnEntry(__callInfo);

                    // Uses the raw document, not the retry wrapper, for this interface cast.
                    if (unwrappedDocument is IPersistFile persistDoc)
                    {
                        // A second argument of 0 is fRemember false, so the copy is written
                        // without making filePath the document's current file.
                        persistDoc.Save(filePath, 0);
                        __result = true;
                    }
                    else
                    {
                        __result = false;
                    }
                }
                catch (Exception __ex)
                {
                    bool __handled = VisioDocument.ITraceLogCallDecorator.Value.OnException(__callInfo, __ex);

                    if (!__handled)
                    {
                        throw;
                    }
                }

                VisioDocument.ITraceLogCallDecorator.Value.OnExit(__callInfo, __result);

                return __result;
            }
        }

        /// <summary>
        /// Explicit interface member that delegates to the base-class check, adding only tracing.
        /// </summary>
        bool IOfficeDocument.IsEmbedded()
        {
            {
                bool __result = default(bool);

                var __callInfo = new global::DecoratorAddin.Decorators.CallInformation();
                __callInfo.Instance = this;
                __callInfo.Method = System.Reflection.MethodInfo.GetCurrentMethod();
                __callInfo.MethodArguments = new object[] { };

                try
                {
                    VisioDocument.ITraceLogCallDecorator.Value.OnEntry(__callInfo);
                    __result = base.IsEmbedded();
                }
                catch (Exception __ex)
                {
                    bool __handled = VisioDocument.ITraceLogCallDecorator.Value.OnException(__callInfo, __ex);

                    if (!__handled)
                    {
                        throw;
                    }
                }

                VisioDocument.ITraceLogCallDecorator.Value.OnExit(__callInfo, __result);

                return __result;
            }
        }

        /// <summary>
        /// One decorator instance shared by every VisioDocument, fetched from the default factory
        /// on first use; Lazy's default mode lets only one thread run the factory.
        /// </summary>
        private static readonly Lazy<ITraceLogCallDecorator> ITraceLogCallDecorator = new Lazy<ITraceLogCallDecorator>(DecoratorFactories.DefaultFactory.GetDecorator<ITraceLogCallDecorator>);
    }
}
