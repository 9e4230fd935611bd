/*
 * Turns the outcome of a document open or select dialog into extensibility results and document
 * obtain requests. CreateOpenDialogViewModel prepares a fresh dialog view model. After the dialog
 * closes, ProcessOpenDialogResult maps the nullable dialog result and the model's chosen action to
 * an ExtensibilityResult, builds one worker request per selected document version and attachment,
 * and passes them to the echoing service adapter. ProcessSelectDialogResult instead looks up
 * document info for each selection and returns it. Two boolean dialog options are read from the
 * machine and user registry hives and are written back to the user hive only when they changed.
 * SaveOpenDialogRegistrySettings compares against states the caller captured before the dialog was
 * shown.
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
using ZentaNor.Rest.Contracts.Models;
using DialogResult = ZentaNor.Client.Common.Contracts.Models.DialogResult;

namespace ZentaNor.Client.Extensibility.Helpers
{
    /// <summary>
    /// The open dialog helper.
    /// </summary>
    public class OpenDialogHelper
    {
        /// <summary>
        /// The asynchronous event helper.
        /// </summary>
        private readonly AsyncEventHelper asyncEventHelper;

        /// <summary>
        /// The process helper.
        /// </summary>
        private readonly IProcessesHelper processHelper;

        /// <summary>
        /// The message provider.
        /// </summary>
        private readonly IMessageProvider messageProvider;

        /// <summary>
        /// The echoing service adapter.
        /// </summary>
        private readonly IEchoingServiceAdapter echoingServiceAdapter;

        /// <summary>
        /// The exception logger.
        /// </summary>
        private readonly IExceptionLogger exceptionLogger;

        /// <summary>
        /// The container.
        /// </summary>
        private readonly IInjectionContainer container;

        /// <summary>
        /// The documents adapter.
        /// </summary>
        private readonly IZentaNorAdapter documentsAdapter;

        /// <summary>
        /// The registry adapter.
        /// </summary>
        private readonly IRegistryAdapter registryAdapter;

        /// <summary>
        /// Comma separator.
        /// </summary>
        public const char CommaSeparator = ',';

        /// <summary>
        /// The registry sub key name responsible for "ConvertToPdf" option in open dialog.
        /// </summary>
        public const string ConvertToPdf = "ConvertToPdf";

        /// <summary>
        /// The registry sub key name responsible for "OpenAsNewVersion" option in open dialog.
        /// </summary>
        public const string OpenAsNewVersion = "OpenAsNewVersion";

        /// <summary>
        /// Stores the collaborators as given; the container is used only to resolve a new dialog
        /// view model on each CreateOpenDialogViewModel call.
        /// </summary>
        public OpenDialogHelper(
            AsyncEventHelper asyncEventHelper,
            IProcessesHelper processHelper,
            IEchoingServiceAdapter echoingServiceAdapter,
            IExceptionLogger exceptionLogger,
            IInjectionContainer container,
            IZentaNorAdapter documentsAdapter,
            IRegistryAdapter registryAdapter,
            IMessageProvider messageProvider)
        {
            // No argument is null-checked, so a missing dependency fails only when the member that
            // uses it runs.
            this.asyncEventHelper = asyncEventHelper;
            this.processHelper = processHelper;
            this.echoingServiceAdapter = echoingServiceAdapter;
            this.exceptionLogger = exceptionLogger;
            this.container = container;
            this.documentsAdapter = documentsAdapter;
            this.registryAdapter = registryAdapter;
            this.messageProvider = messageProvider;
        }

        /// <summary>
        /// With raiseEvent false, nothing is traced or raised and only the results collection is
        /// initialized; otherwise the event is traced and raised before the collection is
        /// initialized.
        /// </summary>
        public void PopulateOpenResult(ProcessDocumentEventHandler callBack, IOpenResultsCollection results, ExtensibilityResult result, bool raiseEvent = true)
        {
            if (raiseEvent)
            {
                var eventArg = new ProcessDocumentEventArg(result);
                TraceHelper.TraceEvent(callBack, typeof(ProcessDocumentEventArg), eventArg);

                // The null test is passed as a delegate so the helper can skip the invocation when
                // no handler is attached.
                this.asyncEventHelper.RaiseAsyncEvent(() => callBack != null, () => callBack.Invoke(this, eventArg));
            }

            results.NullCheck(i => i.InitializeCollection(result));
        }

        /// <summary>
        /// Ok maps to Open and OpenLocalFileDialog maps to BrowseLocal; every other value,
        /// including ReadOnly or Print, falls through to OpenFolder.
        /// </summary>
        public ObtainDocumentMode GetObtainMode(DialogResult openResult)
        {
            return openResult == DialogResult.Ok
                ? ObtainDocumentMode.Open
                : openResult == DialogResult.OpenLocalFileDialog
                    ? ObtainDocumentMode.BrowseLocal
                    : ObtainDocumentMode.OpenFolder;
        }

        /// <summary>
        /// Optional captions and titles default to null and reach the model as empty strings; file
        /// types are trimmed first, and the remaining flags pass straight into Initialize.
        /// </summary>
        public OpenDialogViewModel CreateOpenDialogViewModel(
            bool showBrowseLocal,
            string navigationPath,
            string fileTypes,
            bool allowMultiSelection,
            bool includeAttachmentsForVersionOptions = false,
            string windowTitle = null,
            string openButtonCaption = null,
            bool isSelectionMode = false,
            bool convertToPdfCheckBoxVisible = false,
            bool openAsNewVersionCheckBoxVisible = false,
            bool isConvertToPdfEnabled = false,
            bool isOpenAsNewVersionEnabled = false,
            bool convertToPdf = false,
            bool shouldOpenAsNewVersion = false,
            bool shouldConfirmCheckedOutDocuments = false)
        {
            OpenDialogViewModel model = this.container.Resolve<OpenDialogViewModel>();
            if (!string.IsNullOrWhiteSpace(navigationPath))
            {
                // Splits only on '/', so "Docs/Reports" becomes ["Docs", "Reports"], while
                // backslashes stay inside a segment and a leading "/" yields an empty first
                // segment.
                model.CustomNavigationPath = new List<string>(navigationPath.Split(Path.AltDirectorySeparatorChar));
                // Set only when a path was given; a null or whitespace path leaves the model's
                // default navigation untouched.
                model.IgnoreLocationIfPathPresents = true;
            }

            model.Initialize(this.TrimFileTypesString(fileTypes), openButtonCaption ?? string.Empty, windowTitle ?? string.Empty, allowMultiSelection, includeAttachmentsForVersionOptions, isSelectionMode, shouldConfirmCheckedOutDocuments, convertToPdfCheckBoxVisible, openAsNewVersionCheckBoxVisible, convertToPdf, shouldOpenAsNewVersion, isConvertToPdfEnabled, isOpenAsNewVersionEnabled, showBrowseLocal: showBrowseLocal);
            
            return model;
        }

        /// <summary>
        /// Trims whitespace, then commas at both ends: " ,doc,pdf, " becomes ",doc,pdf," and then
        /// "doc,pdf". Inner commas stay, ", doc" keeps its inner space as " doc", and null or empty
        /// input is returned unchanged.
        /// </summary>
        private string TrimFileTypesString(string fileTypesString) =>
            !string.IsNullOrEmpty(fileTypesString) ? fileTypesString.Trim().Trim(CommaSeparator) : fileTypesString;

        /// <summary>
        /// The callbacks and result collections are optional; whichever collections are supplied
        /// are filled before the requests are handed off for opening.
        /// </summary>
        public ExtensibilityResult ProcessOpenDialogResult(
            bool? dialogResult,
            SelectedDocumentsDataModel model,
            ObtainDocumentMode obtainDocumentMode,
            ObtainDocumentMode obtainAttachmentMode,
            ProcessDocumentEventHandler processDocumentCallBack = null,
            ProcessDocumentOrAttachmentEventHandler processDocumentOrAttachmentCallBack = null,
            IOpenResultsCollection openResultsCollection = null,
            IOpenDocumentOrAttachmentResultsCollection openDocumentOrAttachmentResultsCollection = null,
            bool addVersionNumberIfMultipleVersionsSelected = false,
            bool createVersionForAttachment = false,
            bool createSingleFolderForAttachments = false,
            bool raiseEvent = true)
        {
            // A null result is reported as Exception and a false result as UserCanceled, before
            // model.Result is read.
            if (dialogResult != true)
            {
                return dialogResult == null ? ExtensibilityResult.Exception : ExtensibilityResult.UserCanceled;
            }

            switch (model.Result)
            {
                case DialogResult.After:
                    // Returns ReopenShell without building or opening any request.
                    return ExtensibilityResult.ReopenShell;
                case DialogResult.GotoWebApplication:
                    // Opens the home location through the helper and then reports the outcome to
                    // the caller as a cancel.
                    WebNavigationHelper.GotoNdLocation(this.echoingServiceAdapter, this.processHelper, this.exceptionLogger, Resources.HomeUrl);
                    return ExtensibilityResult.UserCanceled;
                case DialogResult.Ok:
                case DialogResult.ReadOnly:
                case DialogResult.Print:
                case DialogResult.OpenLocalFileDialog:
                    {
                        // Stays null unless the document mode is an attachment mode and one shared
                        // folder was requested; both request builders receive the same value.
                        string folderPath = null;
                        if (obtainDocumentMode.IsAttachmentMode() && createSingleFolderForAttachments)
                        {
                            try
                            {
                                folderPath = this.echoingServiceAdapter.CreateUniqueFolderInAttachmentsFolder();
                            }
                            catch (UnauthorizedAccessException ex)
                            {
                                // The error message runs on a background task, so this method does
                                // not wait for it; the exception is logged and Exception is
                                // returned before any request is built.
                                Task.Run(() => this.messageProvider.ShowError(Resources.ErrorCreateFileInAttachmentsFolder, false, true));

                                this.exceptionLogger.Log(ex, true, false);

                                return ExtensibilityResult.Exception;
                            }
                        }

                        var documentsObtainRequests = this.BuildDocumentsObtainRequests(addVersionNumberIfMultipleVersionsSelected, model, obtainDocumentMode, processDocumentCallBack, processDocumentOrAttachmentCallBack, createVersionForAttachment, folderPath, raiseEvent);

                        var attachmentsObtainRequests = this.BuildAttachmentsObtainRequests(model, obtainAttachmentMode, processDocumentCallBack, processDocumentOrAttachmentCallBack, folderPath, raiseEvent);

                        // The collections receive PrintFromNdRequest for a print action, while the
                        // method itself returns Success in every branch of this case.
                        var extensibilityResult = model.Result == DialogResult.Print ? ExtensibilityResult.PrintFromNdRequest: ExtensibilityResult.Success;
                        // The list holds the same OpenResult objects stored in each request's
                        // callback data, so the collection and the requests refer to shared
                        // instances.
                        openResultsCollection?.InitializeCollection(extensibilityResult, documentsObtainRequests.Select(i => i.ApiCallBacksData.OpenDocumentResult).ToList());

                        // Document requests come first, then attachment requests, each
                        // contributing its own OpenDocumentOrAttachmentResult.
                        openDocumentOrAttachmentResultsCollection?.InitializeCollection(extensibilityResult, documentsObtainRequests.Concat(attachmentsObtainRequests).Select(i => i.ApiCallBacksData.OpenDocumentOrAttachmentResult).ToList());

                        // Documents are handed off before attachments, and attachments always go
                        // through the read-only path whatever the dialog action was.
                        this.echoingServiceAdapter.OpenDocuments(documentsObtainRequests);
                        this.echoingServiceAdapter.OpenReadOnlyAttachments(attachmentsObtainRequests);

                        return ExtensibilityResult.Success;
                    }
                default:
                    // Any dialog result not listed above is rejected with NotSupportedException.
                    throw new NotSupportedException();
            }
        }

        /// <summary>
        /// Uses the same null-to-Exception and false-to-UserCanceled mapping as
        /// ProcessOpenDialogResult; the two lists are null whenever the result is not Success.
        /// </summary>
        public Tuple<ExtensibilityResult, List<IDocumentInfo>, List<IDocumentAttachmentInfo>> ProcessSelectDialogResult(bool? dialogResult, SelectedDocumentsDataModel model)
        {
            if (dialogResult != true)
            {
                return new Tuple<ExtensibilityResult, List<IDocumentInfo>, List<IDocumentAttachmentInfo>>(dialogResult == false ? ExtensibilityResult.UserCanceled : ExtensibilityResult.Exception, null, null);
            }

            switch (model.Result)
            {
                case DialogResult.Ok:
                    {
                        var documentsInfo = new List<IDocumentInfo>();
                        // A null selection yields an empty documents list rather than a failure.
                        if (model.SelectedItems != null)
                        {
                            foreach (var item in model.SelectedItems)
                            {
                                // Each selected version is fetched separately by id and version
                                // number.
                                var result = this.documentsAdapter.GetDocumentInfo(item.StorageItem.Id, item.VersionNumber, false, null, false, true, OptionalAttributesHolder.ExtensibilityServiceGetDocumentInfo, true, false);
                                if (result.HasResult)
                                {
                                    documentsInfo.Add(result.Result.ToExtensibilityDocumentInfo());
                                }
                                else
                                {
                                    // The first failed lookup aborts the whole selection and
                                    // discards the info already gathered.
                                    return new Tuple<ExtensibilityResult, List<IDocumentInfo>, List<IDocumentAttachmentInfo>>(ExtensibilityResult.Exception, null, null);
                                }
                            }
                        }

                        var selectionAttachments = new List<IDocumentAttachmentInfo>();
                        // Attachments are converted locally without any service lookup; a null
                        // attachment list yields an empty list.
                        model.SelectedAttachmentItems?.ForEach(i => selectionAttachments.Add(i.ToExtensibilityDocumentAttachmentInfo()));

                        return new Tuple<ExtensibilityResult, List<IDocumentInfo>, List<IDocumentAttachmentInfo>>(ExtensibilityResult.Success, documentsInfo, selectionAttachments);
                    }
                case DialogResult.GotoWebApplication:
                    WebNavigationHelper.GotoNdLocation(this.echoingServiceAdapter, this.processHelper, this.exceptionLogger, Resources.HomeUrl);
                    return new Tuple<ExtensibilityResult, List<IDocumentInfo>, List<IDocumentAttachmentInfo>>(ExtensibilityResult.UserCanceled, null, null);
                default:
                    // Only Ok and GotoWebApplication are handled here; any other action throws.
                    throw new NotSupportedException();
            }
        }

        /// <summary>
        /// A machine value, whenever present, decides the result and is reported through
        /// hasRegistryValueHklm; otherwise the user value is used, defaulting to true when absent.
        /// Example: machine absent and user "False" gives false; machine "False" gives false
        /// whatever the user hive holds.
        /// </summary>
        public void RetrieveOpenDialogRegistrySettings(string registryKey, out bool hasRegistryValueHklm, out bool registryValue)
        {
            hasRegistryValueHklm = this.GetBoolValue(RegistryHive.LocalMachine, registryKey, out var machineValue);

            if (!this.GetBoolValue(RegistryHive.CurrentUser, registryKey, out var userValue))
            {
                // An absent user value counts as enabled.
                userValue = true;
            }

            registryValue = hasRegistryValueHklm ? machineValue : userValue;
        }

        /// <summary>
        /// Writes only after a confirmed Ok, and each option only when it differs from its state
        /// before the dialog, so an option the user never toggles never gets a user entry and keeps
        /// reading as true.
        /// </summary>
        public void SaveOpenDialogRegistrySettings(bool? result, OpenDialogViewModel viewModel, bool previousConvertToPdfState, bool previousOpenAsNewVersionState)
        {
            if (result == true && viewModel.Model.Result == DialogResult.Ok)
            {
                if (previousConvertToPdfState != viewModel.ConvertToPdf)
                {
                    this.SaveLastValue(ConvertToPdf, viewModel.ConvertToPdf);
                }

                if (previousOpenAsNewVersionState != viewModel.OpenAsNewVersion)
                {
                    this.SaveLastValue(OpenAsNewVersion, viewModel.OpenAsNewVersion);
                }
            }
        }

        /// <summary>
        /// Returns an empty list when nothing is selected, so callers can always enumerate the
        /// result.
        /// </summary>
        private List<ObtainDocumentWorkerRequest> BuildDocumentsObtainRequests(bool addVersionNumberIfMultipleVersionsSelected, SelectedDocumentsDataModel model, ObtainDocumentMode mode, ProcessDocumentEventHandler processDocumentCallBack, ProcessDocumentOrAttachmentEventHandler processDocumentOrAttachmentCallBack, bool createVersionForAttachment, string attachmentFolder, bool raiseEvent)
        {
            var result = new List<ObtainDocumentWorkerRequest>();

            if (model.SelectedItems == null)
            {
                return result;
            }

            // Grouping by storage id marks only documents that occur more than once: versions 1
            // and 2 of document A plus version 3 of document B give true for both A requests and
            // false for B.
            if (addVersionNumberIfMultipleVersionsSelected)
            {
                // GroupBy keeps keys in first-appearance order, so requests for the same document
                // end up adjacent rather than in the original selection order.
                foreach (var groupItem in model.SelectedItems.GroupBy(i => i.StorageItem.Id))
                {
                    result.AddRange(groupItem.Select(info => this.CreateObtainDocumentWorkerRequest(info, mode, processDocumentCallBack, processDocumentOrAttachmentCallBack, raiseEvent, model.Result, groupItem.Count() > 1, createVersionForAttachment, attachmentFolder)));
                }
            }
            else
            {
                // Without grouping, no request asks for the version number in its file name.
                result.AddRange(model.SelectedItems.Select(info => this.CreateObtainDocumentWorkerRequest(info, mode, processDocumentCallBack, processDocumentOrAttachmentCallBack, raiseEvent, model.Result, createVersionForAttachment: createVersionForAttachment, attachmentFolder: attachmentFolder)));
            }

            return result;
        }

        /// <summary>
        /// Each request gets its own callback data with new result objects, which is what lets the
        /// result collections hold one entry per request.
        /// </summary>
        private ObtainDocumentWorkerRequest CreateObtainDocumentWorkerRequest(StorageItemVersionInfo storageItem, ObtainDocumentMode mode, ProcessDocumentEventHandler processDocumentCallBack, ProcessDocumentOrAttachmentEventHandler processDocumentOrAttachmentCallBack, bool raiseEvent, DialogResult dialogResult, bool addVersionNumberToFileName = false, bool createVersionForAttachment = false, string attachmentFolder = null)
        {
            var apiCallBacksData = new ObtainDocumentApiCallBacksData
            {
                OpenDocumentResult = new OpenResult(),
                OpenDocumentOrAttachmentResult = new OpenDocumentOrAttachmentResult(),
                ProcessDocumentHandler = processDocumentCallBack,
                ProcessDocumentOrAttachmentHandler = processDocumentOrAttachmentCallBack,
                RaiseEvent = raiseEvent,
            };
            return new ObtainDocumentWorkerRequest
            {
                Id = storageItem.StorageItem.Id,
                VersionLabel = storageItem.VersionLabel,
                Version = storageItem.VersionNumber,
                Extension = storageItem.Extension,
                Mode = mode,
                ObtainProcessInitializedPlace = ObtainProcessInitializedPlace.Extensibility,
                ApiCallBacksData = apiCallBacksData,
                DocumentName = storageItem.FileName,
                AddVersionNumberToFileName = addVersionNumberToFileName,
                CreateVersionForAttachment = createVersionForAttachment,
                AttachmentFolder = attachmentFolder,
                IsObtainingFormIndependentProcess = mode.IsAttachmentMode(),
                IsPrintRequest = dialogResult == DialogResult.Print,
            };
        }

        /// <summary>
        /// Attachment requests carry the attachment info instead of an id and version, and never
        /// ask for version numbers in file names or versions for attachments.
        /// </summary>
        private List<ObtainDocumentWorkerRequest> BuildAttachmentsObtainRequests(SelectedDocumentsDataModel model, ObtainDocumentMode mode, ProcessDocumentEventHandler processDocumentCallBack, ProcessDocumentOrAttachmentEventHandler processDocumentOrAttachmentCallBack, string attachmentFolder, bool raiseEvent)
        {
            var result = new List<ObtainDocumentWorkerRequest>();

            if (model.SelectedAttachmentItems == null)
            {
                return result;
            }

            // A factory rather than one object, so each attachment request gets fresh result
            // objects instead of sharing a single set.
            Func<ObtainDocumentApiCallBacksData> apiCallBacksData = () => new ObtainDocumentApiCallBacksData
            {
                OpenDocumentResult = new OpenResult(),
                OpenDocumentOrAttachmentResult = new OpenDocumentOrAttachmentResult(),
                ProcessDocumentHandler = processDocumentCallBack,
                ProcessDocumentOrAttachmentHandler = processDocumentOrAttachmentCallBack,
                RaiseEvent = raiseEvent,
            };
            // Null-conditional access tolerates null entries in the attachment list, leaving the
            // extension null for them.
            result.AddRange(model.SelectedAttachmentItems.Select(info => new ObtainDocumentWorkerRequest { Mode = mode, ObtainProcessInitializedPlace = ObtainProcessInitializedPlace.Extensibility, AttachmentInfo = info, Extension = info?.Extension, AttachmentFolder = attachmentFolder, ApiCallBacksData = apiCallBacksData(), IsObtainingFormIndependentProcess = mode.IsAttachmentMode() }));

            return result;
        }

        /// <summary>
        /// Stores bool.ToString(), so "True" or "False", in the current user hive under the fixed
        /// key path that GetBoolValue reads.
        /// </summary>
        private void SaveLastValue(string key, bool value)
        {
            this.registryAdapter.CreateSubKey(RegistryHive.CurrentUser, @"Software\VelveDex\ZentaNor", key, value.ToString(), true);
        }

        /// <summary>
        /// Returns whether a value exists, not the value itself; the parsed value goes to the out
        /// parameter.
        /// </summary>
        private bool GetBoolValue(RegistryHive hive, string key, out bool value)
        {
            value = false;
            var stringValue = this.registryAdapter.GetValue(hive, @"Software\VelveDex\ZentaNor", key, true);

            if (stringValue is null)
            {
                // A missing value returns false with the out value left false;
                // RetrieveOpenDialogRegistrySettings then applies its own default.
                return false;
            }

            // Parsing is case-insensitive, so "false" reads as false, while an unparseable value
            // such as "1" counts as true.
            if (!bool.TryParse(stringValue, out value))
            {
                value = true;
            }

            return true;
        }
    }
}
