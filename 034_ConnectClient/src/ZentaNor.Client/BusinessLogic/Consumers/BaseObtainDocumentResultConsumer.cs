/*
 * Turns a finished document or attachment fetch into an action the user sees. A derived consumer
 * implements ProcessObtainResult and calls DoOpen, which sets or clears the file's read-only
 * attribute and then does one of three things: prints the file, hands its path to an API callback,
 * or opens it in an Office application with the document starter as a fallback. Documents or
 * attachments that are already open go through HandleOpenedDocument or HandleOpenedAttachment,
 * which show a notice, record the opened state and activate the existing file. A key set held by
 * the instance stops those notices from repeating while one is being handled. Every method wraps
 * its body in the same trace decorator calls: OnEntry first, then OnException to decide whether a
 * failure is rethrown, and OnExit only when the body finished or its exception was swallowed.
 */
using ConcurrentCollections;
using FileNameNormalization = ZentaNor.Client.Common.Contracts.Infrastructure.FileNameNormalization;
using DecoratorAddin.Decorators;
using Microsoft.Office.Core;
using ZentaNor.Client.COM;
using ZentaNor.Client.Common.Contracts.Infrastructure;
using ZentaNor.Client.Common.Contracts.Infrastructure.ObtainDocument;
using ZentaNor.Client.Common.Contracts.Interfaces;
using ZentaNor.Client.Common.Contracts.Models.ObtainDocument;
using ZentaNor.Client.Common.Contracts.netfx.System.Reactive;
using ZentaNor.Client.Common.Infrastructure;
using ZentaNor.Client.Common.Infrastructure.Tracing;
using ZentaNor.Client.COM.States;
using ZentaNor.Client.Dal.Models;
using ZentaNor.Client.Extensibility;
using ZentaNor.Client.Properties;
using ZentaNor.Decorators.Contract;
using ZentaNor.Rest.Contracts.Models;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;

namespace ZentaNor.Client
{
    /// <summary>
    /// Provides implementation for open or print various <see cref="ObtainDocumentResult{TResult}"/> types - succesfully obtained or not
    /// handles successfully obtained documents/attachments with appropriate processing
    /// </summary>
    public abstract class BaseObtainDocumentResultConsumer<TResult> : Common.Contracts.Interfaces.IObtainDocumentResultConsumer<TResult> where TResult : BaseObtainDocumentResult
    {
        #region constants

        /// <summary>
        /// Shell verb put into ProcessStartInfo.Verb in PrintFile, so the file is printed by
        /// whatever application is registered for that verb on its extension.
        /// </summary>
        private const string PrintVerb = "Print";

        /// <summary>
        /// Upgrade codes checked by CheckProductIsInstalled; finding either one makes
        /// CheckndAdobeIntegrationIsInstalled return true.
        /// </summary>
        private const string AdobeX64UpgradeCode = "{1721AE08-4A46-4CF7-879B-125C554BBC05}";

        private const string AdobeX86UpgradeCode = "{5731E83A-285D-487F-AB96-CFBA7BC498A6}";

        /// <summary>
        /// Joins a name and an extension, e.g. "Report" and "docx" become "Report.docx"; callers
        /// therefore pass the extension without its dot.
        /// </summary>
        private const string DocumentNameFormat = "{0}.{1}";

        #endregion

        #region fields

        /// <summary>
        /// Compared against Path.GetExtension, which keeps the leading dot, so these entries carry
        /// a dot; the comparison in DoOpen ignores case, so ".DOTX" also matches.
        /// </summary>
        private readonly string[] templateExtrensions = new[]
        {
            ".dot", ".dotx", ".dotm", ".pot", ".potx", ".potm", ".xltx", ".xlt", ".xltm"
        };

        /// <summary>
        /// Used only in PrintFile, for PDFs when the Adobe integration is not found, to set the
        /// file's accessed time 30 minutes ahead.
        /// </summary>
        private readonly IEchoingDataAdapter echoingDataAdapter;
        /// <summary>
        /// Starts each print process and takes the handler that PrintFile uses to count finished
        /// prints.
        /// </summary>
        private readonly IProcessesHelper processHelper;
        /// <summary>
        /// Fallback launcher, used whenever the Office manager reports that it did not open or
        /// activate a file; it is also the only launcher for email files.
        /// </summary>
        private readonly IDocumentStarter documentStarter;
        /// <summary>
        /// Sets and clears the read-only attribute, checks that attachment files exist and runs
        /// deletes through IORetry.
        /// </summary>
        private readonly IFileInfoHelper fileHelper;
        /// <summary>
        /// Produces the unique paths used for API template files and the unique folder that
        /// receives the Outlook print output.
        /// </summary>
        private readonly IFileCacheManager fileCacheManager;
        /// <summary>
        /// Keys of already-opened notices that are being handled right now. A key is added before
        /// its handling and removed after it, so it blocks only overlapping repeats, not later
        /// ones.
        /// </summary>
        private readonly ConcurrentHashSet<string> alreadyOpenedMessages;
        /// <summary>
        /// Receives the closure report once every print copy of a file has finished.
        /// </summary>
        private readonly IEchoingProcess echoing;
        /// <summary>
        /// Records the opened version state in HandleOpenedDocument.
        /// </summary>
        private readonly IDocumentStatusesAdapter documentStatusesAdapter;
        /// <summary>
        /// Supplies the current user id for the accessed-time update and the opened-state record.
        /// </summary>
        private readonly IUserAdapter userAdapter;
        /// <summary>
        /// Releases the COM objects collected while asking the Outlook add-in for a printable file.
        /// </summary>
        private readonly IMarshalWrapper marshalWrapper;
        /// <summary>
        /// Unlike templateExtrensions, these entries have no dot, so they match the extension
        /// argument of HandleOpenedDocument only when it is passed without one; the comparison
        /// ignores case.
        /// </summary>
        private readonly string[] emailExtensions = new[]
        {
            "eml", "msg"
        };

        #endregion

        #region constructors

        /// <summary>
        /// Only stores its dependencies and creates the empty key set; it opens no files and starts
        /// no processes.
        /// </summary>
        protected BaseObtainDocumentResultConsumer(
            IProcessesHelper processHelper,
            IMessageProvider messageProvider,
            IDocumentStarter documentStarter,
            IEventStream eventStream,
            IFileInfoHelper fileHelper,
            IFileCacheManager fileCacheManager,
            IExceptionLogger exceptionLogger,
            IEchoingProcess echoing,
            IDocumentStatusesAdapter documentStatusesAdapter,
            IUserAdapter userAdapter,
            IMarshalWrapper marshalWrapper,
            IMsOfficeApplicationManager msOfficeApplicationManager,
            IEchoingDataAdapter echoingDataAdapter)
        {
            this.processHelper = processHelper;
            this.documentStarter = documentStarter;
            this.fileHelper = fileHelper;
            this.fileCacheManager = fileCacheManager;
            this.echoing = echoing;
            this.documentStatusesAdapter = documentStatusesAdapter;
            this.userAdapter = userAdapter;
            this.marshalWrapper = marshalWrapper;
            this.echoingDataAdapter = echoingDataAdapter;
            // Created per instance, so suppression of repeated notices is not shared between
            // consumer instances.
            alreadyOpenedMessages = new ConcurrentHashSet<string>();
            MsOfficeApplicationManager = msOfficeApplicationManager;
            ExceptionLogger = exceptionLogger;
            EventStream = eventStream;
            MessageProvider = messageProvider;
        }

        #endregion

        #region properties

        /// <summary>
        /// Exposed to derived consumers, which use these services alongside the base class; the
        /// setters are private, so the values are fixed after construction.
        /// </summary>
        protected IMessageProvider MessageProvider { get; private set; }

        protected IEventStream EventStream { get; private set; }

        protected IExceptionLogger ExceptionLogger { get; private set; }
        protected IMsOfficeApplicationManager MsOfficeApplicationManager { get; private set; }
        /// <summary>
        /// Static per closed generic type and created lazily, so the factory is first asked for the
        /// decorator on the first traced call, not when the type loads.
        /// </summary>
        private static Lazy<ITraceLogCallDecorator> ITraceLogCallDecorator = new Lazy<ITraceLogCallDecorator>(DecoratorFactories.DefaultFactory.GetDecorator<ITraceLogCallDecorator>);

        #endregion

        #region public methods and classes

        /// <summary>
        /// Processes received result
        /// </summary>
        /// <param name="result">Result to process</param>
        public abstract void ProcessObtainResult(ObtainDocumentWorkerResult<TResult> result);

        #endregion

        #region protected methods

        /// <summary>
        /// Raises API callback for request
        /// </summary>
        /// <param name="result">Obtain request info</param>
        /// <param name="filePath">Actual file path</param>
        /// <param name="extensibilityResult">Raised OpenClose extensibility result</param>
        /// <param name="shouldOpenReadOnly">Indicates document is taken for READ , if if false - document is received EXCLUSIVE FOR WRITE</param>
        protected abstract void RaiseApiCallback(ObtainDocumentWorkerResult<TResult> result, string filePath, ExtensibilityResult extensibilityResult, bool? shouldOpenReadOnly);

        /// <summary>
        /// Raises obtain finished callback
        /// </summary>
        /// <param name="result">Result to process</param>
        protected abstract void RaiseObtainFinishedCallback(ObtainDocumentWorkerResult<TResult> result);

        /// <summary>
        /// Opens file in various MS Office applications and fallback to default application if no MS Office application has opened 
        /// </summary>
        /// <param name="result">Obtain result</param>
        /// <param name="shouldOpenReadOnly">
        /// If false, a document should be opened in <see cref="MsOfficeApplicationFocusMode.ExlusiveEdit"/> MS Office application mode
        /// </param>
        /// <param name="filePath">Full file path</param>
        protected void DoOpen(ObtainDocumentWorkerResult<TResult> result, bool? shouldOpenReadOnly, string filePath)
        {
            // Records the arguments as they are at entry; the later reassignment of filePath for
            // template files does not appear in them.
            var callInformation = new CallInformation { Instance = this, Method = MethodInfo.GetCurrentMethod(), MethodArguments = new object[] { result, shouldOpenReadOnly, filePath } };
            try
            {
                ITraceLogCallDecorator.Value.OnEntry(callInformation);
                // Only an explicit true sets the attribute. False and null both clear it, so a
                // file left read-only by an earlier open becomes writable again.
                if (shouldOpenReadOnly == true)
                {
                    fileHelper.SetReadOnlyAttribute(filePath);
                }
                else
                {
                    fileHelper.ResetReadOnlyAttribute(filePath);
                }
                // A print request that comes through the API is not printed here; it falls into
                // the API branch and goes to the callback like any other API request.
                if (result.Request.IsPrintRequest && !result.Request.IsApiRequest)
                {
                    PrintFile(filePath, result.Request.PrintCopiesCount);
                }
                else if (result.Request.IsApiRequest)
                {
                    // For template files, an API caller receives the path returned by the cache
                    // manager, built from the file's name and its original path, instead of the
                    // original path.
                    if (templateExtrensions.Contains(Path.GetExtension(filePath), StringComparer.OrdinalIgnoreCase))
                    {
                        filePath = fileCacheManager.CreateUniqueAttachmentByNameAndSource(Path.GetFileName(filePath), filePath);
                    }
                    // No extension ran on this path, so the default ExtensibilityResult is passed.
                    RaiseApiCallback(result, filePath, default(ExtensibilityResult), shouldOpenReadOnly);
                }
                else
                {
                    // Failures while opening are only written to the trace. They never reach
                    // OnException or the caller, so DoOpen returns normally.
                    try
                    {
                        // A null read-only flag counts as false, which means the file is opened
                        // for editing.
                        OpenDocumentInAppropriateApplication(result, shouldOpenReadOnly ?? false, filePath);
                    }
                    catch (Exception ex) { TracingHelper.WriteIfEnabled("Can't open file with path '{0}' and error '{1}'", filePath, ex.Message); }
                }
            }
            catch (Exception ex)
            {
                // OnException decides the outcome: true swallows the exception and moves on to
                // OnExit, while false rethrows it unchanged and skips OnExit.
                if (!ITraceLogCallDecorator.Value.OnException(callInformation, ex))
                {
                    throw;
                }
            }

            ITraceLogCallDecorator.Value.OnExit(callInformation, null);
        }

        /// <summary>
        /// Tries to open a document via <see cref="MsOfficeApplicationManager"/> type instance or fallback to <see cref="IDocumentStarter"/> type instance
        /// </summary>
        /// <param name="result">Obtain result</param>
        /// <param name="shouldOpenReadOnly">
        /// If false, a document should be opened in <see cref="MsOfficeApplicationFocusMode.ExlusiveEdit"/> MS Office application mode
        /// </param>
        /// <param name="filePath">Full file path</param>
        protected void OpenDocumentInAppropriateApplication(ObtainDocumentWorkerResult<TResult> result, bool shouldOpenReadOnly, string filePath)
        {
            var callInformation = new CallInformation { Instance = this, Method = MethodInfo.GetCurrentMethod(), MethodArguments = new object[] { result, shouldOpenReadOnly, filePath } };
            try
            {
                ITraceLogCallDecorator.Value.OnEntry(callInformation);

                // The Office manager is tried first with the request's application info. Only when
                // it returns false does the document starter launch the file with the request's
                // application name.
                if (!MsOfficeApplicationManager.OpenDocumentInMsOfficeApplication(result.Request.MsOfficeApplicationInfo, shouldOpenReadOnly, filePath))
                {
                    documentStarter.Start(filePath, result.Request.ApplicationFileName);
                }
            }
            catch (Exception ex)
            {
                if (!ITraceLogCallDecorator.Value.OnException(callInformation, ex))
                {
                    throw;
                }
            }

            ITraceLogCallDecorator.Value.OnExit(callInformation, null);
        }

        /// <summary>
        /// Tries to activate a document via <see cref="MsOfficeApplicationManager"/> type instance or fallback to <see cref="IDocumentStarter"/> type instance
        /// </summary>
        /// <param name="result">Obtain result</param>
        /// <param name="filePath">Full file path</param>
        protected void ActivateDocumentInAppropriateApplication(ObtainDocumentWorkerResult<TResult> result, string filePath)
        {
            var callInformation = new CallInformation { Instance = this, Method = MethodInfo.GetCurrentMethod(), MethodArguments = new object[] { result, filePath } };
            try
            {
                ITraceLogCallDecorator.Value.OnEntry(callInformation);

                // Uses the same fallback order as opening: activate through the Office manager, or
                // else start the file again with the document starter.
                if (!MsOfficeApplicationManager.ActivateDocumentInMsOfficeApplication(result.Request.MsOfficeApplicationInfo, filePath))
                {
                    documentStarter.Start(filePath, result.Request.ApplicationFileName);
                }
            }
            catch (Exception ex)
            {
                if (!ITraceLogCallDecorator.Value.OnException(callInformation, ex))
                {
                    throw;
                }
            }

            ITraceLogCallDecorator.Value.OnExit(callInformation, null);
        }

        /// <summary>
        /// Prints file
        /// </summary>
        /// <param name="fileName">Full file path</param>
        protected void PrintFile(string fileName, int printCopiesCount)
        {
            var callInformation = new CallInformation { Instance = this, Method = MethodInfo.GetCurrentMethod(), MethodArguments = new object[] { fileName, printCopiesCount } };
            try
            {
                ITraceLogCallDecorator.Value.OnEntry(callInformation);

                // Guards counter, which the handlers below decrement. Each decrement and test
                // happens under the semaphore, so handlers running at the same time cannot
                // interleave them.
                var printSemaphore = new SemaphoreSlim(1, 1);
                var counter = printCopiesCount;
                // Stays equal to fileName unless the Outlook add-in supplies another path. It is
                // used both as the file to print and to decide whether a failed print leaves a
                // file to delete.
                var actualFileName = fileName;
                // Becomes false only for PDFs when the Adobe integration is found; in that case no
                // closure is reported after printing.
                var closeDocumentAfterPrinting = true;

                // .eml files cannot be printed directly, so the Outlook add-in supplies the file name to print
                if (FileNameNormalization.GetFileExtensionWithoutDot(fileName) == "eml")
                {
                    // Collects the COM objects obtained below, and the finally block releases
                    // whatever the list holds when control leaves the try.
                    var interopReleaseList = new List<object>();

                    try
                    {
                        // Creates a COM instance from a class id, casts it to the Outlook
                        // Application interop type, and then looks up the add-in by its registered
                        // name among Outlook's COM add-ins.
                        var outlookApplication = (Microsoft.Office.Interop.Outlook.Application)Activator.CreateInstance(Type.GetTypeFromCLSID(new Guid("0006F03A-0000-0000-C000-000000000046")));
                        const string addInName = "ZentaNor.Client.OutlookAddIn";
                        var comAddIns = outlookApplication.COMAddIns;
                        var comAddInItem = comAddIns.Item(addInName);
                        // Called late-bound through dynamic, so a missing method on the add-in
                        // object fails only at run time. The add-in is given a new unique folder
                        // and returns the path to print through the out argument.
                        dynamic ndOutlookAddInObject = comAddInItem.Object;
                        ndOutlookAddInObject.GetFileNameForPrint(fileName, fileCacheManager.CreateUniqueFolderInAttachmentsFolder(), out actualFileName);
                        interopReleaseList.Add(ndOutlookAddInObject);
                        interopReleaseList.Add(comAddIns);
                        interopReleaseList.Add(comAddInItem);
                        interopReleaseList.Add(outlookApplication);
                    }
                    finally
                    {

                        marshalWrapper.ReleaseComObjects(interopReleaseList);
                    }
                }

                // Adobe doesn't send focus to minimized MS Word when close event comes
                if (FileNameNormalization.GetFileExtensionWithoutDot(fileName) == "pdf")
                {
                    // Failures in the product check are logged inside the check and count as not
                    // installed, which leads to the else branch.
                    if (CheckndAdobeIntegrationIsInstalled())
                    {
                        closeDocumentAfterPrinting = false;
                    }
                    else
                    {
                        // Uses the Result of the user id lookup directly and sets the accessed
                        // time to 30 minutes after the current local time.
                        echoingDataAdapter.UpdateAccessed(userAdapter.GetCurrentUserId().Result, fileName, DateTime.Now.AddMinutes(30));
                    }
                }

                // Each pass builds a fresh hidden, windowless start info with the print verb for
                // actualFileName and starts it through processHelper.
                for (var i = 0; i <= printCopiesCount; i++)
                {
                    var startInfo = new ProcessStartInfo
                    {
                        Verb = PrintVerb,
                        FileName = actualFileName,
                        CreateNoWindow = true,
                        WindowStyle = ProcessWindowStyle.Hidden
                    };
                    try
                    {
                        // startInfo.Arguments is never set here, so it goes in with its default
                        // empty value; the lambda is the handler given to processHelper for this
                        // print.
                        processHelper.StartProcess(startInfo, startInfo.Arguments, (sender, args) =>
                        {
                            printSemaphore.Wait();
                            try
                            {
                                counter--;
                                // Closure is reported once, when counter drops below zero. For
                                // example, with printCopiesCount 2 the loop starts three prints,
                                // counter goes 2, 1, 0, -1, and only the third handler call
                                // reports it.
                                if (closeDocumentAfterPrinting && counter < 0)
                                {
                                    // Reports the original fileName to the echoing process, not
                                    // the path produced by Outlook.
                                    echoing.ProcessDocumentClosure(fileName, false, true);
                                }
                            }
                            finally
                            {
                                printSemaphore.Release();
                            }
                        });
                    }
                    catch (Win32Exception ex)
                    {
                        // A Win32Exception from starting one copy is handled inside that pass: the
                        // user is told, and the loop goes on to the next copy.
                        TracingHelper.WriteIfEnabled("Can't print document '{0}' with error: {1}", fileName, ex.Message);
                        MessageProvider.ShowInformation(Resources.DocumentCannotBePrintedMessage, true);
                        // Only a file produced by the Outlook add-in is deleted, through
                        // fileHelper.IORetry; the original document is never removed here.
                        if (!actualFileName.Equals(fileName))
                        {
                            fileHelper.IORetry(() =>
                            {
                                File.Delete(actualFileName);
                            });
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Any other exception, including one from the Outlook add-in or the user id
                // lookup, ends the whole print loop and goes to the decorator.
                if (!ITraceLogCallDecorator.Value.OnException(callInformation, ex))
                {
                    throw;
                }
            }

            ITraceLogCallDecorator.Value.OnExit(callInformation, null);
        }

        /// <summary>
        /// Handles already open document
        /// </summary>
        /// <param name="result">Already opened document info</param>
        /// <param name="id">Document id</param>
        /// <param name="version">Document version</param>
        /// <param name="name">Document name</param>
        /// <param name="extension">Document extension</param>
        protected void HandleOpenedDocument(ObtainDocumentWorkerResult<TResult> result, string id, int version, string name, string extension)
        {
            var callInformation = new CallInformation { Instance = this, Method = MethodInfo.GetCurrentMethod(), MethodArguments = new object[] { result, id, version, name, extension } };
            try
            {
                ITraceLogCallDecorator.Value.OnEntry(callInformation);
                // Email files skip the notice and the key set entirely. They are started again
                // from the result's local file path with the request's application name.
                if (emailExtensions.Any(i => i.Equals(extension, StringComparison.OrdinalIgnoreCase)))
                {
                    documentStarter.Start(result.DocumentResult.Result.LocalFileName, result.Request.ApplicationFileName);
                }
                else
                {
                    // Id and version are joined as strings, e.g. id "A7" and version 3 give the
                    // key "A73".
                    var key = id + version;
                    // When the key is already present, another handling of the same version is in
                    // progress and this call does nothing.
                    if (!alreadyOpenedMessages.Contains(key))
                    {
                        alreadyOpenedMessages.Add(key);
                        // The suppress flag hides only the notice; the state recording and the
                        // activation below still run.
                        if (!result.Request.SuppressAlreadyOpenedWarning)
                        {
                            MessageProvider.ShowInformation(string.Format(
                                                                Common.Properties.Resources.AlreadyOpenedError, result.DocumentResult.Result.VersionLabel,
                                                                string.Format(DocumentNameFormat, name, extension)), true);
                        }

                        var currentUserIdResult = userAdapter.GetCurrentUserId();
                        if (currentUserIdResult.IsSuccessful)
                        {
                            // The state is recorded only when the user id lookup succeeds. The
                            // timestamp is in UTC ticks, and the last argument is true only when
                            // the cached file is marked Modified.
                            documentStatusesAdapter.ProcessOpenedVersionState(id, version, result.DocumentResult.Result.VersionLabel, currentUserIdResult.Result, DateTime.UtcNow.Ticks, result.DocumentResult.Result.EchoingFileState == EchoingFileState.Modified);
                        }
                        
                        // API requests get no activation here; only the notice and the state
                        // record apply to them.
                        if (!result.Request.IsApiRequest)
                        {
                            ActivateDocumentInAppropriateApplication(result, result.DocumentResult.Result.LocalFileName);
                        }
                        // Because the key is removed at the end, the next call that does not
                        // overlap shows the notice again. If a step above throws, this line is
                        // skipped and the key stays, so later calls for that version skip the
                        // block.
                        alreadyOpenedMessages.TryRemove(key);
                    }
                }
            }
            catch (Exception ex)
            {
                if (!ITraceLogCallDecorator.Value.OnException(callInformation, ex))
                {
                    throw;
                }
            }

            ITraceLogCallDecorator.Value.OnExit(callInformation, null);
        }

        /// <summary>
        /// Handles already open attachment
        /// </summary>
        /// <param name="result">Already opened attachment info</param>
        protected void HandleOpenedAttachment(ObtainDocumentWorkerResult<TResult> result)
        {
            var callInformation = new CallInformation { Instance = this, Method = MethodInfo.GetCurrentMethod(), MethodArguments = new object[] { result } };
            try
            {
                ITraceLogCallDecorator.Value.OnEntry(callInformation);

                // Keyed by the storage item id followed by the attachment item type, both taken
                // from the request, so two attachments of the same storage item and type share one
                // key.
                var alreadyOpenedKey = result.Request.AttachmentInfo.StorageItem.Id + result.Request.AttachmentInfo.AttachmentItem.Type;
                if (!alreadyOpenedMessages.Contains(alreadyOpenedKey))
                {
                    alreadyOpenedMessages.Add(alreadyOpenedKey);
                    if (!result.Request.SuppressAlreadyOpenedWarning)
                    {
                        var fullName = string.Format(DocumentNameFormat, result.Request.AttachmentInfo.Name, result.Request.AttachmentInfo.Extension);
                        MessageProvider.ShowInformation(string.Format(Common.Properties.Resources.AlreadyOpenedAttachmentError, fullName), true);
                    }
                    if (!result.Request.IsApiRequest)
                    {
                        // Activates the attachment file path from the result, not the document's
                        // local file name.
                        ActivateDocumentInAppropriateApplication(result, result.DocumentResult.Result.AttachmentFilePath);
                    }

                    alreadyOpenedMessages.TryRemove(alreadyOpenedKey);
                }
            }
            catch (Exception ex)
            {
                if (!ITraceLogCallDecorator.Value.OnException(callInformation, ex))
                {
                    throw;
                }
            }

            ITraceLogCallDecorator.Value.OnExit(callInformation, null);
        }

        /// <summary>
        /// Checks whether file represented by attachment request exists (and available)
        /// </summary>
        /// <param name="obtainResult">Obtain attachment result</param>
        /// <returns>True if obtained attachment file exists and available</returns>
        protected bool CheckObtainAttachmentResult(ObtainDocumentWorkerResult<TResult> obtainResult)
        {
            var callInformation = new CallInformation { Instance = this, Method = MethodInfo.GetCurrentMethod(), MethodArguments = new object[] { obtainResult } };

            bool result = false;
            try
            {
                ITraceLogCallDecorator.Value.OnEntry(callInformation);

                // A result with no value or with an empty attachment path counts as absent without
                // touching the disk; otherwise fileHelper is asked whether the file exists.
                if (obtainResult.DocumentResult.HasResult && !string.IsNullOrEmpty(obtainResult.DocumentResult.Result.AttachmentFilePath))
                {
                    result = fileHelper.Exists(obtainResult.DocumentResult.Result.AttachmentFilePath);
                }
                else
                {
                    result = false;
                }

            }
            catch (Exception ex)
            {
                // If the exception is swallowed, the method returns false, since result is only
                // assigned after Exists returns.
                if (!ITraceLogCallDecorator.Value.OnException(callInformation, ex))
                {
                    throw;
                }
            }

            // OnExit receives the return value so that the decorator can trace it.
            ITraceLogCallDecorator.Value.OnExit(callInformation, result);
            return result;

        }
        private bool CheckndAdobeIntegrationIsInstalled()
        {
            var callInformation = new CallInformation { Instance = this, Method = MethodInfo.GetCurrentMethod(), MethodArguments = new object[] { } };

            bool result = false;
            try
            {
                ITraceLogCallDecorator.Value.OnEntry(callInformation);

                try
                {
                    // The x86 code is checked first, and the x64 code is checked only when the
                    // first one is not found.
                    result = CheckProductIsInstalled(AdobeX86UpgradeCode) || CheckProductIsInstalled(AdobeX64UpgradeCode);
                }
                catch (Exception ex)
                {
                    // Errors are logged and turned into false here, so they never reach the
                    // decorator's OnException.
                    ExceptionLogger.Log(ex, true, false);
                    result = false;
                }
            }
            catch (Exception ex)
            {
                if (!ITraceLogCallDecorator.Value.OnException(callInformation, ex))
                {
                    throw;
                }
            }

            ITraceLogCallDecorator.Value.OnExit(callInformation, result);
            return result;

        }

        private bool CheckProductIsInstalled(string productCode)
        {
            var callInformation = new CallInformation { Instance = this, Method = MethodInfo.GetCurrentMethod(), MethodArguments = new object[] { productCode } };

            bool result = false;
            try
            {
                ITraceLogCallDecorator.Value.OnEntry(callInformation);

                // Receives the related product code; 40 characters hold a braced GUID product code
                // of 38 characters plus a terminator.
                var sb = new StringBuilder(40);
                // MsiEnumRelatedProducts at index 0 returns 0 (ERROR_SUCCESS) when at least one
                // installed product shares the upgrade code; any other return code, including no
                // more items, gives false.
                result =
                NativeMethods.MsiEnumRelatedProducts(productCode, 0, 0, sb) == 0;
            }
            catch (Exception ex)
            {
                if (!ITraceLogCallDecorator.Value.OnException(callInformation, ex))
                {
                    throw;
                }
            }

            ITraceLogCallDecorator.Value.OnExit(callInformation, result);
            return result;
        }
        #endregion
        #region structs

        /// <summary>
        /// Processes result warning state: extensions results and open/cancel information
        /// </summary>
        protected struct WarningProcessingResult
        {
            #region properties

            /// <summary>
            /// Result raised by extensions
            /// </summary>
            public ExtensibilityResult? ExtensibilityResult { get; set; }

            /// <summary>
            /// Indicates that a file should not be opened
            /// </summary>
            public bool? IsCanceled { get; set; }

            /// <summary>
            /// Indicates document is taken for READ , if if false - document is received EXCLUSIVE FOR WRITE
            /// </summary>
            public bool? ShouldOpenReadOnly { get; set; }
            #endregion
        }
        #endregion
    }
}
