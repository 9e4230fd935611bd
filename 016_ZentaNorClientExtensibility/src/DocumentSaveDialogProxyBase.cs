using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using ZentaNor.Client.Common;
using ZentaNor.Client.Common.AfterSaveCommands;
using ZentaNor.Client.Common.AfterSaveCommands.Executor;
using ZentaNor.Client.Common.AfterSaveCommands.Model;
using ZentaNor.Client.Common.Contracts;
using ZentaNor.Client.Common.Contracts.AfterSaveCommands.Model;
using ZentaNor.Client.Common.Contracts.Interfaces;
using ZentaNor.Client.Common.Contracts.Models;
using ZentaNor.Client.Common.Helpers;
using ZentaNor.Client.COM;
using ZentaNor.Client.COM.Interfaces;
using ZentaNor.Client.Extensibility.Helpers;
using ZentaNor.Client.Presentation;
using ZentaNor.Client.Presentation.ViewModels;
using ZentaNor.Client.Presentation.Views;
using ZentaNor.IoC.Interfaces;
using BaseAfterSaveCommand = ZentaNor.Client.Common.Contracts.AfterSaveCommands.Model.BaseAfterSaveCommand;

namespace ZentaNor.Client.Extensibility
{
    /// <summary>
    /// Extensibility dialog proxy class. Provides extensibility functionality based on internal project implementation
    /// </summary>
    public abstract class DocumentSaveDialogProxyBase : Common.Contracts.AutorizationContextBase
    {
        private readonly IInjectionContainer container;
        private readonly IExceptionLogger exceptionLogger;
        private readonly IExtensibilityDialogFactory dialogFactory;
        private readonly ITaskFactoryHelper taskFactoryHelper;
        private readonly IEchoingServiceAdapter echoingServiceAdapter;
        private readonly IFileNameValidator fileNameValidator;
        private readonly IPlatformConnectionStateProvider platformConnectionStateProvider;
        private readonly Common.AfterSaveCommands.CommandExecutorHelper commandExecutorHelper;


        /// <summary>
        /// asyncEventHelper and documentsAdapter are exposed to subclasses. The other dependencies
        /// are used only inside this class.
        /// </summary>
        public DocumentSaveDialogProxyBase(
            IInjectionContainer container,
            IExceptionLogger exceptionLogger,
            IEchoingServiceAdapter echoingServiceAdapter,
            IExtensibilityDialogFactory dialogFactory,
            AsyncEventHelper asyncEventHelper,
            ITaskFactoryHelper taskFactoryHelper,
            IZentaNorAdapter documentsAdapter,
            Common.AfterSaveCommands.CommandExecutorHelper commandExecutorHelper,
            IOfflineModeManager offlineModeManager,
            IFileNameValidator fileNameValidator,
            IPlatformConnectionStateProvider platformConnectionStateProvider
            ) : base(offlineModeManager)
        {
            this.commandExecutorHelper = commandExecutorHelper;
            this.echoingServiceAdapter = echoingServiceAdapter;
            AsyncEventHelper = asyncEventHelper;
            this.exceptionLogger = exceptionLogger;
            this.dialogFactory = dialogFactory;
            this.taskFactoryHelper = taskFactoryHelper;
            this.fileNameValidator = fileNameValidator;
            this.container = container;
            this.platformConnectionStateProvider = platformConnectionStateProvider;
            DocumentsAdapter = documentsAdapter;
        }

        protected AsyncEventHelper AsyncEventHelper { get; private set; }
        protected IZentaNorAdapter DocumentsAdapter { get; private set; }

        /// <summary>This method will show the Save dialog (asynchronously), where the user can specify the file path of the saved file.</summary>
        /// <param name="fullFilePath">Full current file path.</param>
        /// <param name="supportedExtensions">Supported extensions. Format: "contractsdoc,docx,wordx". 
        /// The supported extensions will be the intersection between the provided extensions, existing in ZentaNor and the client application's extensions.
        /// If the field is filled-in, the client needs to analyze if there are any errors sent (incorrect format returns: 0x80070057 - The parameter is incorrect) and if there are any suitable extensions (in this case "doc", "docx" and "wordx").</param>
        /// <param name="selectedExtension">Default supported extension field for the current document. Format: "extension".</param>
        /// <param name="configureSaveCommand">Configure save dialog closure delegate</param>
        /// <param name="populateErrorResultCommand">The result Action of save operation</param>
        /// <param name="initialNavigationPath">Inital path for the browsing explorer - in format workspaceId/cabinetId/folderId.</param>
        /// <param name="cabinetId">Destination cabinetId for a new item save.</param>
        /// <param name="attributes">Optional profile attributes. This parameter is required only if one or more attributes needs to be set on save.</param>
        /// <param name="documentName">In case of creation of a new document - default name, which will be populated in the Name field of the new document.</param>
        /// <param name="makeOfficial">Indicates if the new created document is Official. Optional. By default- true.</param>
        /// <param name="isSubVersion">Indicates if the new created document is sub version - i.e not official. Optional. By default - true.</param>
        /// <param name="versionDescription">Optional. Document's new version's (optional) description</param>
        /// <param name="showAllFiles">Indicates if the Doc type filter should be applied to all files (show all files with any extensions in the source repository). By default - false(applying the supported extens as the DocType filter).</param>
        /// <param name="parentWindowHandle">The parent windows handle of the modal save dialog. Extensibility will show the dialog as modal window, choosing that parameter as its own parent window.</param>
        /// <param name="showBrowseLocal">Indicates if the Browse Local button should be visible in the save window</param>
        /// <param name="raiseEvent">should raise DocumentStored event at the end or not</param>
        public void ShowDialogAsync(
            string fullFilePath, 
            string supportedExtensions, 
            string selectedExtension, 
            Func<BaseAfterSaveCommand, string, SaveModel, BaseAfterSaveCommand> configureSaveCommand, 
            Action<ExtensibilityResult> populateErrorResultCommand,
            string initialNavigationPath = null,
            string cabinetId = null,
            IProfileAttributesCollection attributes =  null, 
            string documentName = null,
            bool makeOfficial = true, 
            bool isSubVersion = true, 
            string versionDescription = "", 
            bool showAllFiles = false, 
            IntPtr? parentWindowHandle = null, 
            bool showBrowseLocal = false, 
            bool raiseEvent = true
            )
        {
            // This runs on a separate task. Its defaults differ from ShowDialog: isSubVersion and
            // raiseEvent default to true here. Anything that escapes ShowDialog is logged and
            // reported as IntegrationError.
            taskFactoryHelper.StartNew(() =>
            {
                ShowDialog(fullFilePath, supportedExtensions, selectedExtension, configureSaveCommand, populateErrorResultCommand, initialNavigationPath, cabinetId, attributes, documentName, makeOfficial, isSubVersion, versionDescription, showAllFiles, parentWindowHandle, showBrowseLocal, raiseEvent);
            }, 
            (ex) =>
            {
                exceptionLogger.Log(ex, true);
                populateErrorResultCommand(ExtensibilityResult.IntegrationError);
            });
        }

        /// <summary>This method will show the Save dialog, where the user can specify the file path of the saved file.</summary>
        /// <param name="fullFilePath">Full current file path.</param>
        /// <param name="supportedExtensions">Supported extensions. Format: "contractsdoc,docx,wordx". 
        /// The supported extensions will be the intersection between the provided extensions, existing in ZentaNor and the client application's extensions.
        /// If the field is filled-in, the client needs to analyze if there are any errors sent (incorrect format returns: 0x80070057 - The parameter is incorrect) and if there are any suitable extensions (in this case "doc", "docx" and "wordx").</param>
        /// <param name="selectedExtension">Default supported extension field for the current document. Format: "extension".</param>
        /// <param name="configureSaveCommand">Configure save dialog closure delegate</param>
        /// <param name="populateErrorResultCommand">The result Action of save operation</param>
        /// <param name="initialNavigationPath">Inital path for the browsing explorer - in format workspaceId/cabinetId/folderId.</param>
        /// <param name="cabinetId">Destination cabinetId for a new item save.</param>
        /// <param name="attributes">Optional profile attributes. This parameter is required only if one or more attributes needs to be set on save.</param>
        /// <param name="documentName">In case of creation of a new document - default name, which will be populated in the Name field of the new document.</param>
        /// <param name="makeOfficial">Indicates if the new created document is Official. Optional. By default- true.</param>
        /// <param name="isSubVersion">Indicates if the new created document is sub version - i.e not official. Optional. By default - false.</param>
        /// <param name="versionDescription">Optional. Document's new version's (optional) description</param>
        /// <param name="showAllFiles">Indicates if the Doc type filter should be applied to all files (show all files with any extensions in the source repository). By default - false(applying the supported extens as the DocType filter).</param>
        /// <param name="parentWindowHandle">The parent windows handle of the modal save dialog. Extensibility will show the dialog as modal window, choosing that parameter as its own parent window.</param>
        /// <param name="showBrowseLocal">Indicates if the Browse Local button should be visible in the save window</param>
        /// <param name="raiseEvent">should raise DocumentStored event at the end or not</param>
        public void ShowDialog(
            string fullFilePath, 
            string supportedExtensions, 
            string selectedExtension, 
            Func<BaseAfterSaveCommand, string, SaveModel, BaseAfterSaveCommand> configureSaveCommand, 
            Action<ExtensibilityResult> populateErrorResultCommand,
            string initialNavigationPath = null,
            string cabinetId = null, 
            IProfileAttributesCollection attributes = null,
            string documentName = null, 
            bool makeOfficial = true, 
            bool isSubVersion = false, 
            string versionDescription = "", 
            bool showAllFiles = false, 
            IntPtr? parentWindowHandle = null,
            bool showBrowseLocal = false,
            bool raiseEvent = false
            )
        {
            try
            {
                // On failure the callback has already received the result, so the method only
                // returns.
                if (!TryAuthenticate(operationResult =>
                {
                    populateErrorResultCommand(operationResult);
                }, true, null))
                    return;

                // Checked after authentication, so an unauthenticated caller gets the
                // authentication result first.
                if (platformConnectionStateProvider.IsIntegrationDisabled())
                {
                    populateErrorResultCommand(ExtensibilityResult.IntegrationDisabled);
                    return;
                }

                SaveExtensibilityHwnd(parentWindowHandle);
                var docInfo = echoingServiceAdapter.GetDocumentEchoInfo(fullFilePath);
                var cabinetInfo = ProfileAttributeDataHelper.RetrieveCabinetMetaData(DocumentsAdapter, cabinetId, attributes);
                // An explicit navigation path takes precedence. Otherwise a path is built from the
                // cabinet metadata.
                var initialPath = !string.IsNullOrWhiteSpace(initialNavigationPath) ? initialNavigationPath : DocumentsAdapter.TryBuildWorkspaceNavigationPath(cabinetInfo);
                var parsedSupportedExtensions = SaveOperationHelper.ParseExtensionsString(supportedExtensions);
                // The leading dot is stripped, so ".docx" and "docx" both match; the comparison is
                // case-sensitive. If nothing matches, selected stays null and the default
                // extension chosen by CreateSaveModel is kept. A null selectedExtension throws
                // here and is reported as IntegrationError.
                var selected = parsedSupportedExtensions
                                .FirstOrDefault(i => i.Extension.Equals(selectedExtension.StartsWith(".") ? selectedExtension.Substring(1) : selectedExtension));

                var saveModel = CreateSaveViewModel(fullFilePath, selected, parsedSupportedExtensions, cabinetId, docInfo, documentName, makeOfficial, isSubVersion, versionDescription);

                // The initial path is split on '/' into its id segments, so "w1/c2/f3" gives
                // ["w1", "c2", "f3"].
                var observer = new SaveModelObserver(fileNameValidator, saveModel, initialPath.NullCheck(p => p.Split(Path.AltDirectorySeparatorChar).ToList()))
                {
                    // Cabinet metadata seeds the dialog only for a new document. An echoed
                    // document brings its own metadata.
                    InitialMetadata = docInfo == null ? cabinetInfo : null,
                };

                // The supplied attributes are applied up front only for a new document that was
                // given attributes.
                saveModel.ForceInitialAttributesProfiling = observer.InitialMetadata != null && attributes != null;
                
                observer.SupportedFileTypes = parsedSupportedExtensions;

                var viewModel = container.Resolve<SaveDialogViewModel>();
                viewModel.Model = observer;
                viewModel.ShowBrowseLocal = showBrowseLocal;
                viewModel.IgnoreCurrentDocumentExtensionOnLoad = true;
                // For a new document, version fields are cleared when metadata is first loaded.
                viewModel.CleanVersionDataOnFirstMetaDataLoading = saveModel.DocumentEchoInfo == null;

                // An empty filter shows files of every type. Otherwise the parsed extensions are
                // joined, for example "docx,wordx".
                viewModel.BrowserViewModel.NdItemsListViewModel.DocumentTypeFilter = showAllFiles ? string.Empty : string.Join(",", parsedSupportedExtensions.Select(t => t.Extension));
                viewModel.BrowserViewModel.SearchViewModel.ShowExtendedDocumentTypesFiltersOnAdvancedSearch = true;

                var dialogResult = dialogFactory.ShowDialog<SaveDialogWindow>(parentWindowHandle, viewModel, false);

                // A null dialog result counts as not confirmed.
                if (dialogResult.GetValueOrDefault())
                {
                    var command = viewModel.Model.Result;

                    // The dialog was confirmed but produced no command, so this is reported as a
                    // cancellation rather than an error.
                    if (command == null)
                    {
                        populateErrorResultCommand(ExtensibilityResult.Cancelled);
                        return;
                    }

                    string user;
                    // If the user overwrote the same document and version, the save is attributed
                    // to that document's user. Otherwise it goes to the signed-in user, read by
                    // blocking on the task.
                    if (IsOverrideCurrentDocumentOptionSelected(viewModel.Model))
                    {
                        user = ExtensibilityProvider.GetDocumentUser(IsAuthenticated, echoingServiceAdapter, docInfo);
                    }
                    else
                    {
                        user = echoingServiceAdapter.GetCurrentUserId().Result;
                    }

                    if (docInfo != null)
                    {
                        // The queue item is added only for a document that is already echoed.
                        // saveModel.DocumentEchoInfo is the same docInfo that was assigned in
                        // CreateSaveViewModel.
                        echoingServiceAdapter.AddTaskQueueItem(saveModel.DocumentEchoInfo.Id, user, SessionClientId, SessionClientSecret, false);
                    }

                    string target = null;
                    var lastitem = viewModel.BrowserViewModel.AddressBarItems.LastOrDefault();
                    if (lastitem != null)
                    {
                        // The target uses the same slash-separated id format as
                        // initialNavigationPath, for example "w1/c2/f3". It stays null when the
                        // address bar is empty.
                        target = string.Join("/", lastitem.GetIdsPath());
                    } 

                    var saveCommand = configureSaveCommand(command, target, saveModel);

                    // If no executor exists for the configured command, nothing runs and no result
                    // is sent through populateErrorResultCommand.
                    commandExecutorHelper.GetExecutor(saveCommand).NullCheck(e => e.Execute(), false);

                }
                else
                {
                    // look at the SaveModelObserver.ForceClose()
                    populateErrorResultCommand(viewModel.IsForceClosed ? ExtensibilityResult.Cancelled : ExtensibilityResult.Success);
                }
            }
            catch (Exception ex)
            {
                // Every failure, including the dialog and the command executor, is logged and
                // reported as IntegrationError instead of being rethrown to the caller.
                exceptionLogger.Log(ex, true);
                populateErrorResultCommand(ExtensibilityResult.IntegrationError);
            }
        }

        /// <summary>
        /// Builds the save model. A document with echo info is saved as a new version of it; a
        /// document without echo info is saved as a new document.
        /// </summary>
        private SaveModel CreateSaveViewModel(
            string fullFilePath, 
            DocumentTypeFilterItem defaultExtension, 
            IList<DocumentTypeFilterItem> extensions, 
            string cabinetId, 
            DocumentEchoInfo documentEchoInfo,
            string documentName,
            bool makeOfficial,
            bool isSubVersion, 
            string versionDescription)
        {
            var saveViewModel = NdDialogConfigurationHelper.CreateSaveModel(fullFilePath, extensions, defaultExtension, false);
            // Replaces the extension picked by CreateSaveModel only when the caller's choice was
            // found and differs from it.
            if (defaultExtension != null && defaultExtension != saveViewModel.SelectedExtension)
            {
                saveViewModel.SelectedExtension = defaultExtension;
            }
            saveViewModel.DocumentEchoInfo = documentEchoInfo;
            // The name comes from the echoed file name first, then documentName, then
            // fullFilePath, always without its extension. For example, "C:\\docs\\Report.docx"
            // gives "Report".
            saveViewModel.FileName = Path.GetFileNameWithoutExtension(documentEchoInfo != null ? documentEchoInfo.NdDocumentEchoInfo.FileName : (!string.IsNullOrWhiteSpace(documentName) ? documentName : fullFilePath));
            saveViewModel.ClientId = SessionClientId;
            saveViewModel.ClientSecret = SessionClientSecret;
            // A null description is normalized to an empty string.
            saveViewModel.VersionDescription = !string.IsNullOrEmpty(versionDescription) ? versionDescription : string.Empty;
            saveViewModel.IsNewVersion = documentEchoInfo != null;
            saveViewModel.IsNew = documentEchoInfo == null;
            // makeOfficial and isSubVersion apply only to an existing document. A new document is
            // always official and never a sub-version.
            saveViewModel.IsOfficialVersion = documentEchoInfo != null ? makeOfficial : true;
            saveViewModel.IsSubVersion = documentEchoInfo != null ? isSubVersion : false;
            // A checked-out echoed document opens the dialog read-only.
            saveViewModel.IsReadOnly = documentEchoInfo != null && documentEchoInfo.State == COM.States.EchoingFileState.CheckedOut;

            return saveViewModel;
        }

        /// <summary>
        /// True only when the selected item is the current document, with the same identifier and
        /// the same version, and the overwrite answer is Replace. It is false when either side is
        /// missing.
        /// </summary>
        private bool IsOverrideCurrentDocumentOptionSelected(SaveModelObserver saveModelObserver)
        {
            if (saveModelObserver.DocumentEchoInfo == null || saveModelObserver.SelectedItemModel == null)
                return false;

            // The selected item is cast to StorageItemInfo. Any other item type throws here, and
            // the caller reports that as IntegrationError.
            if (saveModelObserver.DocumentEchoInfo.NdDocumentEchoInfo.Identifier == ((StorageItemInfo)saveModelObserver.SelectedItemModel).Identifier
                && saveModelObserver.DocumentEchoInfo.Version == ((StorageItemInfo)saveModelObserver.SelectedItemModel).Version)
            {
                return saveModelObserver.OverwriteConfirmationAnswer.GetValueOrDefault() == Common.Contracts.Enums.OverwriteConfirmationResult.Replace;
            }

            return false;
        }
    }
}
