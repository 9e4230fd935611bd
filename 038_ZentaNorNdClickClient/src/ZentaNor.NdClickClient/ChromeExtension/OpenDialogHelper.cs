/*
 * Prepares the open dialog view model and reads and writes its two checkbox preferences in the
 * registry. It also converts the closed dialog's outcome into document and attachment obtain
 * requests for the echoing service. A machine-wide registry value overrides the per-user one when
 * reading, while saving only ever writes the per-user hive. Before any request is passed on, the
 * caller's result collections are initialized with the per-request result objects. Failure and
 * cancel outcomes are reported through PopulateOpenResult, which raises the callback
 * asynchronously and fills the collection.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.Win32;
using ZentaNor.Client.COM;
using ZentaNor.Client.COM.Interfaces;
using ZentaNor.Client.COM.Models;
using ZentaNor.Client.Common.Contracts;
using ZentaNor.Client.Common.Contracts.Infrastructure.ObtainDocument;
using ZentaNor.Client.Common.Contracts.Interfaces;
using ZentaNor.Client.Common.Contracts.Models;
using ZentaNor.Client.Common.Contracts.Models.ObtainDocument;
using ZentaNor.Client.Common.Contracts.Models.Splunk;
using ZentaNor.Client.Common.Helpers;
using ZentaNor.Client.Presentation.Properties;
using ZentaNor.Client.Presentation.ViewModels;
using ZentaNor.IoC.Interfaces;
using ZentaNor.NdClick.Contracts.Interfaces;

namespace ZentaNor.NdClickClient.ChromeExtension
{
    public class OpenDialogHelper
    {
        private const char CommaSeparator = ',';
        /// <summary>
        /// Registry value names, shared with callers that read the checkbox settings.
        /// </summary>
        public const string ConvertToPdf = "ConvertToPdf";
        public const string OpenAsNewVersion = "OpenAsNewVersion";
        private readonly AsyncEventHelper asyncEventHelper;
        private readonly IProcessesHelper processHelper;
        private readonly IEchoingServiceAdapter echoingServiceAdapter;
        private readonly INdClickLogger ndClickLogger;
        private readonly IExceptionLogger exceptionLogger;
        private readonly IInjectionContainer container;
        private readonly IRegistryAdapter registryAdapter;
        private readonly IMessageProvider messageProvider;

        public OpenDialogHelper(AsyncEventHelper asyncEventHelper,
            IProcessesHelper processHelper,
            IEchoingServiceAdapter echoingServiceAdapter,
            IExceptionLogger exceptionLogger,
            INdClickLogger ndClickLogger,
            IInjectionContainer container,
            IRegistryAdapter registryAdapter,
            IMessageProvider messageProvider)
        {
            this.asyncEventHelper = asyncEventHelper;
            this.processHelper = processHelper;
            this.echoingServiceAdapter = echoingServiceAdapter;
            this.ndClickLogger = ndClickLogger;
            this.exceptionLogger = exceptionLogger;
            this.container = container;
            this.registryAdapter = registryAdapter;
            this.messageProvider = messageProvider;
        }

        /// <summary>
        /// The event is raised through AsyncEventHelper, and only when raiseEvent is true and a
        /// callback is attached. The document and path arguments are null because no document was
        /// obtained.
        /// </summary>
        public void PopulateOpenResult(ProcessDocumentEventHandler callBack,
            IOpenResultsCollection results,
            ExtensibilityResult result, bool raiseEvent = true)
        {
            if (raiseEvent)
            {
                var eventArg = new ProcessDocumentEventArg(result, null, null);
                asyncEventHelper.RaiseAsyncEvent(() => callBack != null, () => callBack.Invoke(this, eventArg));
            }

            results.NullCheck(i => i.InitializeCollection(result));
        }

        /// <summary>
        /// Ok maps to Checkout and Copy maps to CreateCopy. Every other dialog result, such as
        /// ReadOnly or Print, falls back to Open.
        /// </summary>
        public ObtainDocumentMode GetObtainMode(DialogResult openResult)
        {
            switch (openResult)
            {
                case DialogResult.Ok:
                    return ObtainDocumentMode.Checkout;

                case DialogResult.Copy:
                    return ObtainDocumentMode.CreateCopy;

                default:
                    return ObtainDocumentMode.Open;
            }
        }
        public OpenDialogViewModel CreateOpenDialogViewModel(bool showBrowseLocal,
            string navigationPath, string fileTypes,
            bool allowMultiSelection, bool includeAttachmentsForVersionOptions,
            string windowTitle = null, string openButtonCaption = null,
            bool isSelectionMode = false,
            bool convertToPdfCheckBoxVisible = false,
            bool openAsNewVersionCheckBoxVisible = false,
            bool isConvertToPdfEnabled = false,
            bool isOpenAsNewVersionEnabled = false,
            bool convertToPdf = false, 
            bool shouldOpenAsNewVersion = false,
            bool shouldConfirmCheckedOutDocuments = false)
        {
            // A fresh view model is resolved from the container on each call. Callers dispose it
            // (see the using block in DocumentOpenDialogWrapper).
            var dialog = container.Resolve<OpenDialogViewModel>();
            if (!string.IsNullOrWhiteSpace(navigationPath))
            {
                // The path is split on '/', so "Cabinet/Folder" becomes ["Cabinet", "Folder"]. The
                // flag then tells the dialog to prefer this path over its remembered location.
                dialog.CustomNavigationPath = new List<string>(navigationPath.Split(Path.AltDirectorySeparatorChar));
                dialog.IgnoreLocationIfPathPresents = true;
            }

            // Null captions and titles are passed as empty strings. The file type list is cleaned
            // by TrimFileTypesString first.
            dialog.Initialize(TrimFileTypesString(fileTypes),
                openButtonCaption ?? string.Empty,
                windowTitle ?? string.Empty, allowMultiSelection,
                includeAttachmentsForVersionOptions, isSelectionMode, shouldConfirmCheckedOutDocuments,
                convertToPdfCheckBoxVisible,
                openAsNewVersionCheckBoxVisible,
                convertToPdf,
                shouldOpenAsNewVersion,
                isConvertToPdfEnabled,
                isOpenAsNewVersionEnabled, showBrowseLocal:showBrowseLocal);
            return dialog;
        }

        public ExtensibilityResult ProcessOpenDialogResult(bool? dialogResult,
            SelectedDocumentsDataModel model,
            ObtainDocumentMode obtainDocumentMode, ObtainDocumentMode obtainAttachmentMode,
            ProcessDocumentEventHandler processDocumentCallBack
                = null,
            ProcessDocumentOrAttachmentEventHandler processDocumentOrAttachmentCallBack
                = null,
            IOpenResultsCollection openResultsCollection = null, IOpenDocumentOrAttachmentResultsCollection
                openDocumentOrAttachmentResultsCollection = null,
            bool addVersionNumberIfMultipleVersionsSelected = false,
            bool createVersionForAttachment = false,
            bool createSingleFolderForAttachments = false, bool raiseEvent = true)
        {
            // A null result means the dialog failed and maps to Error. A false result means the
            // user dismissed it and maps to Cancel.
            if (!dialogResult.HasValue || !dialogResult.Value)
                return !dialogResult.HasValue ? ExtensibilityResult.Error : ExtensibilityResult.Cancel;

            switch (model.Result)
            {
                // No document is obtained here. The caller is told to fall back to local file
                // browsing.
                case DialogResult.OpenLocalFileDialog:
                    return ExtensibilityResult.HttpRedirectToLocalPathRequested;

                // Opens the web application's home page and reports Cancel, because nothing is
                // obtained locally.
                case DialogResult.GotoWebApplication:
                    WebNavigationHelper.GotoNdLocation(echoingServiceAdapter, processHelper, exceptionLogger, Resources.HomeUrl);
                    return ExtensibilityResult.Cancel;

                case DialogResult.Ok:
                case DialogResult.ReadOnly:
                case DialogResult.Print:
                case DialogResult.Copy:
                    string createdAttachmentFolderName = null;
                    // One shared folder is created only for attachment modes when requested. All
                    // document and attachment requests in this batch then receive its name.
                    if (ObtainDocumentModeHelper.IsAttachmentMode(obtainDocumentMode) &&
                        createSingleFolderForAttachments)
                    {
                        try
                        {
                            createdAttachmentFolderName = echoingServiceAdapter.CreateUniqueFolderInAttachmentsFolder();
                        }
                        catch (UnauthorizedAccessException e)
                        {
                            // The error message is shown on a separate, un-awaited task so this
                            // method can return Error immediately. No requests are built or sent.
                            Task.Run(() => messageProvider.ShowError(Resources.ErrorCreateFileInAttachmentsFolder));
                            ndClickLogger.Error(e);
                            return ExtensibilityResult.Error;
                        }
                    }

                    var documentsRequests = BuildDocumentsObtainRequests(addVersionNumberIfMultipleVersionsSelected, model, obtainDocumentMode, processDocumentCallBack, processDocumentOrAttachmentCallBack, createVersionForAttachment, createdAttachmentFolderName, raiseEvent);
                    var attachmentRequests = BuildAttachmentsObtainRequests(model, obtainAttachmentMode, processDocumentCallBack, processDocumentOrAttachmentCallBack, createdAttachmentFolderName, raiseEvent);
                    // Print is reported to the result collections as OpenWithLocalizedAttachments,
                    // but the method itself still returns Ok.
                    var resultState = model.Result == DialogResult.Print ? ExtensibilityResult.OpenWithLocalizedAttachments : ExtensibilityResult.Ok;
                    // The collections are built from the result objects held inside each request,
                    // before the requests are sent. The combined collection lists document results
                    // first, then attachment results.
                    openResultsCollection?.InitializeCollection(resultState, documentsRequests.Select(i => i.ApiCallBacksData.OpenDocumentResult).ToList());
                    openDocumentOrAttachmentResultsCollection?.InitializeCollection(resultState, documentsRequests.Concat(attachmentRequests).Select(i => i.ApiCallBacksData.OpenDocumentOrAttachmentResult).ToList());
                    echoingServiceAdapter.OpenDocuments(documentsRequests);
                    echoingServiceAdapter.OpenReadOnlyAttachments(attachmentRequests);
                    return ExtensibilityResult.Ok;

                default:
                    // Any other dialog result throws. DocumentOpenDialogWrapper's error handler
                    // reports this as Error.
                    throw new NotSupportedException();
            }
        }

        public void RetrieveOpenDialogRegistrySettings(string registryKey, out bool hasRegistryValueHklm,
            out bool registryValue)
        {
            // GetBoolValue returns whether the value exists, and its out parameter carries the
            // parsed value.
            hasRegistryValueHklm =
                GetBoolValue(RegistryHive.LocalMachine, registryKey, out var hklmRegistryValue);

            // A missing per-user value defaults to true, so both checkboxes start checked on first
            // use.
            if (!GetBoolValue(RegistryHive.CurrentUser, registryKey, out var hkcuRegistryValue))
            {
                hkcuRegistryValue = true;
            }

            // The machine-wide value wins when present. For example, HKLM "False" with HKCU "True"
            // gives false, and with no HKLM value, HKCU "True" gives true.
            registryValue = hasRegistryValueHklm ? hklmRegistryValue : hkcuRegistryValue;
        }

        public void SaveOpenDialogRegistrySettings(bool? result, OpenDialogViewModel viewModel,
            bool previousConvertToPdfState,
            bool previousOpenAsNewVersionState)
        {
            //If "OpenDialogWindow" is closed by clicking on the Escape button or selected the option to redirect to ND,
            //it should not change an user settings of "ConvertToPdf" and "OpenAsNewVersion" check box values.
            if (result.HasValue && result.Value && viewModel.Model.Result == DialogResult.Ok)
            {
                // Only values that differ from what was read are written, and only to the current
                // user's hive. ReadOnly, Print and Copy results never save.
                if (previousConvertToPdfState != viewModel.ConvertToPdf)
                    SaveLastValue(ConvertToPdf, viewModel.ConvertToPdf);

                if (previousOpenAsNewVersionState != viewModel.OpenAsNewVersion)
                    SaveLastValue(OpenAsNewVersion, viewModel.OpenAsNewVersion);
            }
        }

        private string TrimFileTypesString(string fileTypesString)
        {
            // Surrounding whitespace is removed first, then commas, so " pdf,docx, " becomes
            // "pdf,docx". Inner spaces such as in "pdf, docx" are kept.
            return !string.IsNullOrEmpty(fileTypesString) ? fileTypesString.Trim().Trim(CommaSeparator) : fileTypesString;
        }

        private List<ObtainDocumentWorkerRequest> BuildDocumentsObtainRequests(bool addVersionNumberIfMultipleVersionsSelected, SelectedDocumentsDataModel model, ObtainDocumentMode mode,
            ProcessDocumentEventHandler processDocumentCallBack, ProcessDocumentOrAttachmentEventHandler processDocumentOrAttachmentCallBack, bool createVersionForAttachment, string attachmentFolder, bool raiseEvent)
        {
            var processRequests = new List<ObtainDocumentWorkerRequest>();
            // A null selection yields an empty list rather than an error.
            if (model.SelectedItems == null)
                return processRequests;

            if (addVersionNumberIfMultipleVersionsSelected)
            {
                // Items are grouped by document id, so a document selected in several versions
                // gets version numbers added to every one of its file names. Grouping also
                // reorders the requests: a selection A v1, B v1, A v2 becomes A v1, A v2, B v1,
                // with both A requests flagged. The result collections follow this order.
                foreach (var groupItem in model.SelectedItems.GroupBy(i => i.StorageItem.Id))
                {
                    processRequests.AddRange(groupItem.Select(info => CreateObtainDocumentWorkerRequest(info, mode, processDocumentCallBack, processDocumentOrAttachmentCallBack, raiseEvent, model.Result, groupItem.Count() > 1, createVersionForAttachment, attachmentFolder)));
                }
            }
            else
            {
                processRequests.AddRange(model.SelectedItems.Select(info => CreateObtainDocumentWorkerRequest(info, mode, processDocumentCallBack, processDocumentOrAttachmentCallBack, raiseEvent, model.Result, false, createVersionForAttachment, attachmentFolder)));
            }

            return processRequests;
        }

        private ObtainDocumentWorkerRequest CreateObtainDocumentWorkerRequest(
            StorageItemVersionInfo storageItem,
            ObtainDocumentMode mode, ProcessDocumentEventHandler processDocumentCallBack,
            ProcessDocumentOrAttachmentEventHandler processDocumentOrAttachmentCallBack, bool raiseEvent,
            DialogResult dialogResult, bool addVersionNumberToFileName = false,
            bool createVersionForAttachment = false, string attachmentFolder = null)
        {
            // Each request gets its own result objects, which the result collections later
            // reference. The callbacks are shared across all requests.
            var apiCallBacksData =
                new ObtainDocumentApiCallBacksData
                {
                    OpenDocumentResult = new OpenResult(),
                    OpenDocumentOrAttachmentResult = new OpenDocumentOrAttachmentResult(),
                    ProcessDocumentHandler = processDocumentCallBack,
                    ProcessDocumentOrAttachmentHandler = processDocumentOrAttachmentCallBack,
                    RaiseEvent = raiseEvent
                };
            return new ObtainDocumentWorkerRequest
            {
                Id = storageItem.StorageItem.Id,
                VersionLabel = storageItem.VersionLabel,
                Version = storageItem.VersionNumber,
                Extension = storageItem.Extension,
                Mode = mode,
                ObtainProcessInitializedPlace = ObtainProcessInitializedPlace.ChromeExtension,
                ApiCallBacksData = apiCallBacksData,
                DocumentName = storageItem.FileName,
                AddVersionNumberToFileName = addVersionNumberToFileName,
                CreateVersionForAttachment = createVersionForAttachment,
                AttachmentFolder = attachmentFolder,
                IsObtainingFormIndependentProcess = ObtainDocumentModeHelper.IsAttachmentMode(mode),
                IsPrintRequest = dialogResult == DialogResult.Print
            };
        }

        private List<ObtainDocumentWorkerRequest> BuildAttachmentsObtainRequests(
            SelectedDocumentsDataModel model, ObtainDocumentMode mode,
            ProcessDocumentEventHandler processDocumentCallBack, ProcessDocumentOrAttachmentEventHandler processDocumentOrAttachmentCallBack,
            string attachmentFolder, bool raiseEvent)
        {
            var processRequests = new List<ObtainDocumentWorkerRequest>();
            if (model.SelectedAttachmentItems == null)
                return processRequests;
            // A factory rather than one instance, so every attachment request gets its own result
            // objects.
            Func<ObtainDocumentApiCallBacksData> apiCallBacksData = () =>
                new ObtainDocumentApiCallBacksData
                {
                    OpenDocumentResult = new OpenResult(),
                    OpenDocumentOrAttachmentResult = new OpenDocumentOrAttachmentResult(),
                    ProcessDocumentHandler = processDocumentCallBack,
                    ProcessDocumentOrAttachmentHandler = processDocumentOrAttachmentCallBack,
                    RaiseEvent = raiseEvent
                };
            // Attachment requests carry the attachment info instead of an id and version. A null
            // entry still produces a request, with a null extension.
            processRequests.AddRange(model.SelectedAttachmentItems.Select(info => new ObtainDocumentWorkerRequest
            {
                Mode = mode,
                ObtainProcessInitializedPlace = ObtainProcessInitializedPlace.ChromeExtension,
                AttachmentInfo = info,
                Extension = info?.Extension,
                AttachmentFolder = attachmentFolder,
                ApiCallBacksData = apiCallBacksData(),
                IsObtainingFormIndependentProcess = ObtainDocumentModeHelper.IsAttachmentMode(mode)
            }));

            return processRequests;
        }

        private void SaveLastValue(string key, bool value)
        {
            // The value is stored as "True" or "False" under the same key that GetBoolValue reads,
            // so it parses back exactly.
            registryAdapter.CreateSubKey(RegistryHive.CurrentUser, "Software\\VelveDex\\ZentaNor", key, value.ToString());
        }

        /// <summary>
        /// Returns false with value false when the entry is missing. Any value that is present but
        /// unparseable counts as true: "False" gives false, while "0" or "no" give true.
        /// bool.TryParse ignores case and surrounding whitespace.
        /// </summary>
        private bool GetBoolValue(RegistryHive hive, string key, out bool value)
        {
            value = false;
            var str = registryAdapter.GetValue(hive, "Software\\VelveDex\\ZentaNor", key);
            if (str == null)
            {
                return false;
            }

            if (!bool.TryParse(str, out value))
            {
                value = true;
            }

            return true;
        }
    }
}
