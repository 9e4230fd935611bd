/*
 * Gives the client one object for the document echoing and filing work, and passes each request to
 * one of the collaborators it receives in the constructor. The echoing process handles obtaining,
 * uploading, deleting, renaming and closing documents. The metadata persistence manager handles
 * saves, new messages and duplicate searches. The ZentaNor adapter answers server queries about
 * cabinets, permissions, locks and users, and the data adapters read and write local echo records.
 * Most members forward a single call, but a few chain several steps: saving refreshes the accessed
 * time before uploading, two lookups refresh a local record from the server and write it back, and
 * the email helpers look up the current user's display name first. The only state is the set of
 * collaborator references in public settable properties, so replacing one redirects every later
 * call that uses it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using ZentaNor.Client.Common.Contracts;
using ZentaNor.Client.Common.Contracts.Enums;
using ZentaNor.Client.Common.Contracts.Infrastructure;
using ZentaNor.Client.Common.Contracts.Infrastructure.ObtainDocument;
using ZentaNor.Client.Common.Contracts.Interfaces;
using ZentaNor.Client.Common.Contracts.Models;
using ZentaNor.Client.Common.Contracts.Models.ObtainDocument;
using ZentaNor.Client.Common.Contracts.Models.Splunk;
using ZentaNor.Client.Common.Helpers;
using ZentaNor.Client.Common.Infrastructure;
using ZentaNor.Client.COM.States;
using ZentaNor.Rest.Contracts.Enums;
using ZentaNor.Rest.Contracts.Models;
using ZentaNor.Rest.Contracts.Models.V1;
using ZentaNor.Rest.Contracts.Models.V2;
using ZentaNor.Client.Dal;
using ObtainDocumentWorkerRequest = ZentaNor.Client.Common.Contracts.Infrastructure.ObtainDocument.ObtainDocumentWorkerRequest;
using WorkspacesViewTypes = ZentaNor.Client.Common.Contracts.Infrastructure.WorkspacesViewTypes;
using RetainProfileAttributeMode = ZentaNor.Client.Common.Contracts.Infrastructure.RetainProfileAttributeMode;
using ConnectionToZentaNorState = ZentaNor.Client.Common.Contracts.Enums.ConnectionToZentaNorState;
using NdUserInfo = ZentaNor.Rest.Client.DTO.NdUserInfo;

namespace ZentaNor.Client.BusinessLogic
{
    /// <summary>
    /// Each public method forwards to one collaborator or composes a few of them. It keeps no
    /// caches or counters of its own, so every result reflects the collaborator's state at the
    /// moment of the call.
    /// </summary>
    public class EchoingServiceAdapter : IEchoingServiceAdapter, IAreaAwareClass
    {
        /// <summary>
        /// Copies each dependency into the property of the same role and checks none of them for
        /// null. A null dependency therefore only fails later, when a method that uses it is
        /// called. The emailFillingSettings parameter feeds EmailFilingSettings, and
        /// saveSavingProcessSettings feeds SavingProcessSettings.
        /// </summary>
        public EchoingServiceAdapter(
            INdWebBridge ndWebBridge,
            IUserSettingsAdapter userSettingsAdapter,
            IUserAdapter userAdapter,
            IZentaNorAdapter zentaNorAdapter,
            IEchoingDataAdapter echoingDataAdapter,
            IFileCacheManager fileCacheManager,
            INdDocumentsBackupManager backupManager,
            MetadataPersistenceManager metadataPersistenceManager,
            IEchoingProcess echoing,
            IStampingSettingsAdapter stampingSettingsAdapter,
            IHostSettings hostSettings,
            IEchoingClientFacade echoingClientFacade,
            NavigationSettingsAdapter navigationSettingsAdapter,
            IEmailFilingSettings emailFillingSettings,
            IVisualSettings visualSettings,
            IEmailsCreator emailsCreator,
            IDocumentConversionSettings  documentConversionSettings, 
            ISavingProcessSettings saveSavingProcessSettings,
            IExtensibilityDataAdapter extensibilityDataAdapter,
            IEchoingAttachmentsDataAdapter echoingAttachmentsDataAdapter,
            IOutlookViewSettings outlookViewSettings,
            IFolderViewDataAdapter folderViewDataAdapter,
            IWordCompareSettings wordCompareSettings)
        {
            NdWebBridge = ndWebBridge;
            UserSettingsAdapter = userSettingsAdapter;
            UserAdapter = userAdapter;
            ZentaNorAdapter = zentaNorAdapter;
            EchoingDataAdapter = echoingDataAdapter;
            FileCacheManager = fileCacheManager;
            BackupManager = backupManager;
            MetadataPersistenceManager = metadataPersistenceManager;
            Echoing = echoing;
            StampingSettingsAdapter = stampingSettingsAdapter;
            HostSettings = hostSettings;
            EchoingClientFacade = echoingClientFacade;
            NavigationSettingsAdapter = navigationSettingsAdapter;
            EmailFilingSettings = emailFillingSettings;
            VisualSettings = visualSettings;
            EmailsCreator = emailsCreator;
            DocumentConversionSettings = documentConversionSettings;
            SavingProcessSettings = saveSavingProcessSettings;
            ExtensibilityDataAdapter = extensibilityDataAdapter;
            EchoingAttachmentsDataAdapter = echoingAttachmentsDataAdapter;
            OutlookViewSettings = outlookViewSettings;
            FolderViewDataAdapter = folderViewDataAdapter;
            WordCompareSettings = wordCompareSettings;
        }

        /// <summary>
        /// The constructor does not set this, so it keeps its default until a caller assigns it,
        /// and no method in this class reads it.
        /// </summary>
        public DecoratorArea DecoratorArea { get; set; }

        /// <summary>
        /// All collaborator properties are public and settable with no synchronization, so swapping
        /// one while calls are running changes where later calls in those methods go.
        /// </summary>
        public INdWebBridge NdWebBridge { get; set; }

        public IUserSettingsAdapter UserSettingsAdapter { get; set; }

        public IUserAdapter UserAdapter { get; set; }

        public IZentaNorAdapter ZentaNorAdapter { get; set; }

        public IEchoingDataAdapter EchoingDataAdapter { get; set; }

        public IFileCacheManager FileCacheManager { get; set; }

        public INdDocumentsBackupManager BackupManager { get; set; }

        /// <summary>
        /// Unlike most collaborators, this is a concrete type rather than an interface. It receives
        /// the save, message creation, attachment document creation, duplicate search and document
        /// permission calls.
        /// </summary>
        public MetadataPersistenceManager MetadataPersistenceManager { get; set; }

        /// <summary>
        /// Performs the document operations: obtain, upload, delete, rename, closure processing and
        /// profile updates. It also supplies the connection state.
        /// </summary>
        public IEchoingProcess Echoing { get; set; }

        public IStampingSettingsAdapter StampingSettingsAdapter { get; set; }

        public IHostSettings HostSettings { get; set; }

        /// <summary>
        /// Opening documents and read-only attachments goes through this facade, not through
        /// Echoing, even though both deal with obtained documents.
        /// </summary>
        public IEchoingClientFacade EchoingClientFacade { get; set; }

        /// <summary>
        /// This is a concrete type. It supplies the navigation settings model and stores the
        /// default workspaces view.
        /// </summary>
        public NavigationSettingsAdapter NavigationSettingsAdapter { get; set; }

        public IEmailFilingSettings EmailFilingSettings { get; set; }

        public IVisualSettings VisualSettings { get; set; }

        public IEmailsCreator EmailsCreator { get; set; }

        public IDocumentConversionSettings DocumentConversionSettings { get; set; }

        public ISavingProcessSettings SavingProcessSettings { get; set; }
        
        public IExtensibilityDataAdapter ExtensibilityDataAdapter { get; set; }
        
        public IEchoingAttachmentsDataAdapter EchoingAttachmentsDataAdapter { get; set; }

        public IOutlookViewSettings OutlookViewSettings { get; set; }
        
        public IFolderViewDataAdapter FolderViewDataAdapter { get; set; }

        public IWordCompareSettings WordCompareSettings { get; set; }

        /// <summary>
        /// The stamp conflict dialog flag is read and written straight through the stamping
        /// settings adapter. No copy is kept here, so a set is seen by the next get only if that
        /// adapter persists it.
        /// </summary>
        public bool GetDontShowStampConflictDialog()
        {
            return StampingSettingsAdapter.GetDontShowStampConflictDialog();
        }

        public void SetDontShowStampConflictDialog(bool value)
        {
            StampingSettingsAdapter.SetDontShowStampConflictDialog(value);
        }

        /// <summary>
        /// Returns the stored default conflict behavior unchanged, including null.
        /// </summary>
        public OnConflictBehavior? GetOnConflictDefaultBehavior()
        {
            return StampingSettingsAdapter.GetOnConflictDefaultBehavior();
        }

        /// <summary>
        /// A null behavior is forwarded as is. The method name differs from its getter, but both
        /// reach the same stamping settings adapter.
        /// </summary>
        public void SetConflictDefaultBehavior(OnConflictBehavior? defaultBehavior)
        {
            StampingSettingsAdapter.SetConflictDefaultBehavior(defaultBehavior);
        }

        /// <summary>
        /// Takes the document id and version number from the storage item info, so both info and
        /// info.StorageItem must be non-null or a NullReferenceException is thrown. The two nulls
        /// and the true value are fixed arguments that callers of this method cannot change.
        /// </summary>
        public OperationResult<ObtainDocumentResult> ObtainDocument(
            StorageItemVersionInfo info,
            ObtainDocumentMode mode,
            ObtainProcessInitializedPlace obtainProcessInitializedPlace,
            bool isObtainingFormIndependentProcess = false)
        {
            return Echoing.ObtainDocument(info.StorageItem.Id, info.VersionNumber, mode, obtainProcessInitializedPlace, null, null, true, isObtainingFormIndependentProcess);
        }

        /// <summary>
        /// Always passes false as the second argument, so callers of this wrapper cannot choose the
        /// other mode.
        /// </summary>
        public OperationResult<ObtainDocumentResult> ObtainDocumentAttachment(StorageItemAttacmentInfo info)
        {
            return Echoing.ObtainDocumentAttachment(info, 
                false);
        }

        /// <summary>
        /// Optional values default to null here and reach the persistence manager unchanged, so any
        /// defaulting of them happens there.
        /// </summary>
        public OperationResult<DocumentEchoInfo> CreateMessage(bool isCabinetDestination, string directoryId, DocumentInfo documentInfo, EmailMetadata messageInfo, DateTime? modified = null, bool? allowClosedAttributes = null, string operationId = null)
        {
            return MetadataPersistenceManager.CreateMessage(isCabinetDestination, directoryId, documentInfo, messageInfo, modified, allowClosedAttributes, operationId);
        }

        public OperationResult<DocumentEchoInfo> CreateDocumentForOutlookAttachment(bool isCabinetDestination, string directoryId, DocumentInfo documentInfo, bool? allowClosedAttributes = null, string operationId = null)
        {
            return MetadataPersistenceManager.CreateDocumentForOutlookAttachment(isCabinetDestination, directoryId, documentInfo, allowClosedAttributes, operationId);
        }

        /// <summary>
        /// The manager takes parentWorkspaceId after permissions, not in this method's order, so
        /// the argument is moved when forwarded. Changing either signature means keeping this
        /// mapping in step.
        /// </summary>
        public OperationResult<DuplicationSearchResult> SearchDuplicates(string cabinetId, StorageItemType directoryType, string directoryId, string parentWorkspaceId, EmailDuplicateSearchData emailDuplicateSearchData, List<ProfileAttribute> profileAttributes, List<NdDocumentPermission> permissions, string operationId = null)
        {
            return MetadataPersistenceManager.SearchDuplicates (cabinetId,directoryType, directoryId, emailDuplicateSearchData, profileAttributes, permissions, parentWorkspaceId, operationId);
        }

        /// <summary>
        /// Stamps the local record's accessed time with the current UTC ticks before starting the
        /// upload. The timestamp is therefore refreshed even if the upload then fails or throws.
        /// </summary>
        public void SaveDocument(SaveDocumentParameters parameters)
        {
            UpdateAccessedTimeTicks(parameters.LocalFileName, DateTime.UtcNow.Ticks);

            // All upload options come straight from the parameters object in the order the echoing
            // process expects.
            Echoing.Upload(
                parameters.LocalFileName,
                parameters.AddToRecent,
                parameters.PersistLastModified,
                parameters.RetryUploads,
                parameters.LogOverwriteAction,
                parameters.OriginalDocumentName,
                parameters.DeleteIfFailed,
                parameters.PreviousOfficialVersion,
                parameters.SetOfficial);
        }

        /// <summary>
        /// An email shell is removed with the echoing process's document shell delete, not the full
        /// document delete.
        /// </summary>
        public OperationResult DeleteEmailShell(string id)
        {
            return Echoing.DeleteDocumentShell(id);
        }

        /// <summary>
        /// The two trailing false flags are fixed, so this wrapper cannot enable those options.
        /// </summary>
        public OperationResult DeleteDocument(string id)
        {
            return Echoing.DeleteDocument(id, false, false);
        }

        /// <summary>
        /// The version is deleted together with its local file name, and an optional previous
        /// official version is forwarded. The two trailing flags are fixed to false.
        /// </summary>
        public OperationResult DeleteDocumentVersion(string id, int documentVersion, string localFileName, int? previousOfficialVersion = null)
        {
            return Echoing.DeleteDocumentVersion(id, documentVersion, localFileName, previousOfficialVersion, false, false);
        }

        /// <summary>
        /// The lookup is scoped to the current user id, and the method takes that lookup's Result
        /// without checking whether it succeeded.
        /// </summary>
        public DocumentEchoInfo GetDocumentEchoInfo(string fullFileName)
        {
            return EchoingDataAdapter.Read(UserAdapter.GetCurrentUserId().Result, fullFileName);
        }

        /// <summary>
        /// The data adapter may return several records for one id and version, and only the first
        /// is kept. A null collection and an empty one both give null.
        /// </summary>
        public DocumentEchoInfo GetDocumentEchoInfoByIdAndVersion(string documentId, int versionNumber)
        {
            var documentEchoInfos = EchoingDataAdapter.ReadByIdAndVersion(UserAdapter.GetCurrentUserId().Result, documentId, versionNumber);

            return documentEchoInfos?.FirstOrDefault();
        }

        /// <summary>
        /// Unlike GetDocumentEchoInfo, this lookup is by path alone and is not scoped to the
        /// current user.
        /// </summary>
        public DocumentEchoInfo ReadByLocalFileName(string filePath)
        {
            return EchoingDataAdapter.ReadByLocalFileName(filePath);
        }

        public string GetHostName()
        {
            return HostSettings.Host;
        }

        public StampLocation GetStampLocation()
        {
            return StampingSettingsAdapter.GetStampLocation();
        }

        /// <summary>
        /// Both the full save and SaveContent below go to the metadata persistence manager, and
        /// both return the after-save command it builds.
        /// </summary>
        public OperationResult<Common.Contracts.AfterSaveCommands.Model.BaseAfterSaveCommand> Save(SaveModel model)
        {
            return MetadataPersistenceManager.Save(model);
        }

        /// <summary>
        /// Document permissions are updated through the persistence manager, while container
        /// permissions below go straight to the ZentaNor adapter.
        /// </summary>
        public OperationResult UpdateDocumentPermissions(string envelopeId, ICollection<ZentaNor.Rest.Contracts.Models.V1.NdDocumentPermission> permissions, bool? freezeAcl)
        {
            return MetadataPersistenceManager.UpdateDocumentPermissions(envelopeId, permissions, freezeAcl);
        }

        public OperationResult UpdateContainerPermissions(string cabinetId, string containerId, ICollection<ZentaNor.Rest.Contracts.Models.V1.NdDocumentPermission> permissions)
        {
            return ZentaNorAdapter.SetContainerPermissions(cabinetId, containerId, permissions);
        }

        public OperationResult<Common.Contracts.AfterSaveCommands.Model.BaseAfterSaveCommand> SaveContent(SaveModel model)
        {
            return MetadataPersistenceManager.SaveContent(model);
        }

        /// <summary>
        /// Returns the bridge's tuple unchanged, a URL string with a flag, without reading either
        /// part.
        /// </summary>
        public Tuple<string, bool> SearchDocumentsByIdentifiersUrl(IEnumerable<string> identifiers)
        {
            return NdWebBridge.SearchDocumentsByIdentifiersUrl(identifiers);
        }

        /// <summary>
        /// The defaults here give closure without upload, with the event raised and without forced
        /// deletion. Every flag is forwarded in the same order, so adding one means matching the
        /// echoing process's parameter list.
        /// </summary>
        public void ProcessDocumentClosure(
            string fileName,
            bool doUpload = false,
            bool raiseEvent = true,
            bool resetIndependentProcessLocker = false,
            bool forceDeleteFileAfterClosing = false,
            bool deleteIfUploadFailed = false, 
            int? previousOfficialVersion = null,
            bool setOfficialOnUpload = false,
            bool tryToWaitForFileUnlockingOnUpload = false)
        {
            Echoing.ProcessDocumentClosure(
                fileName,
                doUpload,
                raiseEvent,
                resetIndependentProcessLocker, 
                forceDeleteFileAfterClosing,
                deleteIfUploadFailed, 
                previousOfficialVersion,
                setOfficialOnUpload,
                tryToWaitForFileUnlockingOnUpload);
        }

        /// <summary>
        /// The conflicted stamp location is stored against the current user's record for that file.
        /// </summary>
        public void SaveConflictedStampLocation(string fullFileName, StampLocation conflictedStampLocation)
        {
            EchoingDataAdapter.SaveConflictedStampLocation(UserAdapter.GetCurrentUserId().Result, fullFileName, conflictedStampLocation);
        }

        public OperationResult<NdDirectoryMetadata> GetMetadata(string cabinet, List<NdDocumentAttribute> attributes)
        {
            return ZentaNorAdapter.GetMetadata(cabinet, attributes);
        }

        /// <summary>
        /// Checks the local database only, with no server call.
        /// </summary>
        public bool IsFileExistsInDatabase(string fullFileName)
        {
            return EchoingDataAdapter.IsFileExistsInDatabase(fullFileName);
        }

        /// <summary>
        /// Backup file creation and the cleanup timer are handled entirely by the backup manager,
        /// and this class adds no bookkeeping.
        /// </summary>
        public string CreateUniqueBackupFileForUser(string userId, string fileName)
        {
            return BackupManager.CreateUniqueBackupFileForUser(userId, fileName);
        }

        public string CreateUniqueBackupFileForCurrentUser(string fileName)
        {
            return BackupManager.CreateUniqueBackupFileForCurrentUser(fileName);
        }

        public void StartClearBackupFolderTimer()
        {
            BackupManager.StartClearBackupFolderTimer();
        }

        public void SaveRecentProfileTemplate(NdProfileTemplate profileTemplate, string cabinetId)
        {
            UserSettingsAdapter.SaveRecentProfileTemplate(profileTemplate, cabinetId);
        }

        /// <summary>
        /// Returns the lookup's Result without checking whether it succeeded, so a failed lookup
        /// surfaces as whatever Result holds.
        /// </summary>
        public NdProfileTemplate GetRecentProfileTemplate(string cabinetId)
        {
            var response = UserSettingsAdapter.GetRecentProfileTemplate(cabinetId);
            return response.Result;
        }

        /// <summary>
        /// The write time is passed as raw ticks, while UpdateAccessedTimeTicks below turns its
        /// ticks into a DateTime first.
        /// </summary>
        public void UpdateWriteTimeTicks(string localFileName, long writeTicks)
        {
            EchoingDataAdapter.UpdateWriteTimeTicks(UserAdapter.GetCurrentUserId().Result, localFileName, writeTicks);
        }

        /// <summary>
        /// Builds a UTC DateTime from the ticks. Ticks outside the DateTime range, such as negative
        /// values, make the constructor throw ArgumentOutOfRangeException before the data adapter
        /// is reached.
        /// </summary>
        public void UpdateAccessedTimeTicks(string localFileName, long accessedTicks)
        {
            EchoingDataAdapter.UpdateAccessed(GetCurrentUserId().Result, localFileName, new DateTime(accessedTicks, DateTimeKind.Utc));
        }

        public string GetBackupFolder()
        {
            // Reads the backup manager's current folder path each time it is called, so a change
            // of folder there is seen by the next call.
            return BackupManager.CurrentBackupFolderPath;
        }

        public string GetAttachmentsFolder()
        {
            return FileCacheManager.AttachmentsFolder;
        }

        public void OpenDocument(ObtainDocumentWorkerRequest request)
        {
            EchoingClientFacade.OpenDocument(request);
        }

        public void OpenDocuments(List<ObtainDocumentWorkerRequest> requests)
        {
            EchoingClientFacade.OpenDocuments(requests);
        }

        public void OpenReadOnlyAttachments(List<ObtainDocumentWorkerRequest> attachmentRequests)
        {
            EchoingClientFacade.OpenReadOnlyAttachments(attachmentRequests);
        }

        public OperationResult<NdCabinetSettings> GetCabinetSettings(string cabinetId)
        {
            return ZentaNorAdapter.GetCabinetSettings(cabinetId);
        }

        public OperationResult<CabinetInfo> GetCabinetInfo(string id)
        {
            return ZentaNorAdapter.GetCabinetInfo(id);
        }

        /// <summary>
        /// Maps the request fields onto the cache manager's positional parameters. The two nulls
        /// are fixed, and the request cannot set them.
        /// </summary>
        public string CreateUniqueAttachmentByNameAndSource(CreateUniqueAttachmentRequest request)
        {
            return FileCacheManager.CreateUniqueAttachmentByNameAndSource(
                request.DesiredFileName, 
                request.SourceFileName, 
                request.ConvertToPdf, 
                null, 
                null, 
                request.IsPdfA,
                request.PreserveAttachmentMarkup);
        }

        /// <summary>
        /// Also used inside this class by UpdateAccessedTimeTicks and
        /// UpdateIndependentProcessLocker, while other methods call UserAdapter directly.
        /// </summary>
        public OperationResult<string> GetCurrentUserId()
        {
            return UserAdapter.GetCurrentUserId();
        }

        /// <summary>
        /// Returns the model built by the navigation settings adapter each time, so nothing here
        /// goes stale between calls.
        /// </summary>
        public NavigationSettings GetNavigationSettings()
        {
            return NavigationSettingsAdapter.GetNavigationSettingsModel();
        }

        public OperationResult<List<NdDocumentPermission>> GetItemPermissions(StorageItemInfo itemInfo)
        {
            return ZentaNorAdapter.GetItemPermissions(itemInfo);
        }

        public void UpdateWorkspacesDefaultView(WorkspacesViewTypes workspaceViewType)
        {
            NavigationSettingsAdapter.UpdateWorkspacesDefaultView(workspaceViewType);
        }

        /// <summary>
        /// The client id, client secret and official flag are passed to the extensibility adapter
        /// unchanged, and nothing is validated or kept here.
        /// </summary>
        public void AddTaskQueueItem(string docId, string userId, string clientId, string clientSecret, bool setIsOfficialOnUpload)
        {
            ExtensibilityDataAdapter.AddTaskQueueItem(docId, userId, clientId, clientSecret, setIsOfficialOnUpload);
        }

        public void SaveExtensibilityTitle(string clientId, string title)
        {
            ExtensibilityDataAdapter.SaveExtensibilityTitle(clientId, title);
        }

        public string TryBuildWorkspaceNavigationPath(NdDirectoryMetadata metaData)
        {
            return ZentaNorAdapter.TryBuildWorkspaceNavigationPath(metaData);
        }

        public OperationResult SetDocumentProfile(string id, List<ProfileAttribute> attributes)
        {
            return ZentaNorAdapter.SetDocumentProfile(id, attributes);
        }

        public void TryRunProcessDocumentClosureForCopiedDocument(string originalFileName, string copyFileName)
        {
            Echoing.TryRunProcessDocumentClosureForCopiedDocument(originalFileName, copyFileName);
        }

        public bool GetPromptFileEmails()
        {
            return EmailFilingSettings.PromptFileEmails;
        }

        public bool GetDeleteEmailsFromOutlook()
        {
            return EmailFilingSettings.DeleteEmailsFromOutlook;
        }

        /// <summary>
        /// Returns null when no local record exists for the path. If the current user id is null,
        /// the record comes back untouched.
        /// </summary>
        public DocumentEchoInfo GetDocumentEchoInfoWithUpdatedIsOfficialFlag(string fullFileName)
        {
            DocumentEchoInfo documentEchoInfo = ReadByLocalFileName(fullFileName);
            if (documentEchoInfo != null)
            {
                var currentUserId = UserAdapter.GetCurrentUserId().Result;
                if (currentUserId != null)
                {
                    // Rebuilds the display file name from the stored name and the local extension.
                    // For example, name Contract and path C:\cache\x.docx give Contract.docx, and
                    // a path with no extension gives just Contract. The change is not written back
                    // to the store here.
                    documentEchoInfo.NdDocumentEchoInfo.FileName = documentEchoInfo.NdDocumentEchoInfo.Name + System.IO.Path.GetExtension(fullFileName);

                    // The server is asked only while the official flag is unknown. Once it is
                    // stored, later calls skip the request.
                    if (!documentEchoInfo.IsOfficialVersion.HasValue)
                    {
                        // Uses the optional attribute set defined for this method, which differs
                        // from the AllInfo set used by GetFreshDocumentEchoInfo.
                        var result = ZentaNorAdapter.GetDocumentInfo(documentEchoInfo.Id, documentEchoInfo.Version, false, null, false, true, OptionalAttributesHolder.EchoingServiceAdapterGetDocumentEchoInfoWithUpdatedIsOfficialFlag);
                        // When the server gives no result, the flag stays null, nothing is
                        // persisted, and the next call tries again.
                        if (result.HasResult)
                        {
                            documentEchoInfo.IsOfficialVersion = result.Result.IsOfficialVersion;
                            // Writes the flag to the local store as well as to the returned
                            // object, so later reads already have it.
                            EchoingDataAdapter.UpdateIsOfficialVersion(documentEchoInfo.Id, documentEchoInfo.Version, result.Result.IsOfficialVersion);
                        }
                    }
                }
            }
            return documentEchoInfo;
        }

        public string CreateUniqueFolderInAttachmentsFolder()
        {
            return FileCacheManager.CreateUniqueFolderInAttachmentsFolder();
        }
        
        /// <summary>
        /// Archive creation, like the other cache helpers here, is done entirely by the file cache
        /// manager.
        /// </summary>
        public string CreateZipArchive(List<string> files, string archiveName)
        {
            return FileCacheManager.CreateZipArchive(files, archiveName);
        }

        public int GetMaxAllowedAttachmentNameLength()
        {
            return FileCacheManager.GetMaxAllowedAttachmentNameLength();
        }

        /// <summary>
        /// This and the following setting getters read the settings objects at call time, so
        /// changed settings take effect on the next call.
        /// </summary>
        public bool GetShowExtOutlookFeatures()
        {
            return VisualSettings.ShowExtOutlookFeatures;
        }
        
        public bool GetAllowFolderViewUpdate()
        {
            return VisualSettings.AllowFolderViewUpdate;
        }

        public RetainProfileAttributeMode GetRetainProfileAttributesMode()
        {
            return EmailFilingSettings.RetainProfileAttributesSetting;
        }

        public bool GetShowCompareDocuments()
        {
            return VisualSettings.ShowCompareDocuments;
        }

        /// <summary>
        /// Renames go through the echoing process, which receives both the old and new names.
        /// </summary>
        public OperationResult<bool> RenameDocument(string id, string originalDocumentName, string newDocumentName)
        {
            return Echoing.RenameDocument(id, originalDocumentName, newDocumentName);
        }

        public OperationResult<bool> RenameContainer(StorageItemInfo itemInfo, string originalName, string newName)
        {
            return Echoing.RenameContainer(itemInfo, originalName, newName);
        }

        /// <summary>
        /// Registering an attachment goes through the file cache manager, while reading, deleting
        /// and updating attachment records go through the attachments data adapter.
        /// </summary>
        public DocumentAttachmentEchoInfo RegisterUniqueDocumentAttachment(string documentId, string attachmentName, string attachmentExtension, string description, string type, DateTime? attachmentCreationDate, EchoingFileState attachmentState)
        {
            return FileCacheManager.RegisterUniqueDocumentAttachment(documentId, attachmentName, attachmentExtension, description, type, attachmentCreationDate, attachmentState);
        }

        public void DeleteDocumentAttachment(string documentAttachmentPath)
        {
            EchoingAttachmentsDataAdapter.DeleteDocumentAttachment(documentAttachmentPath);
        }

        public void UploadDocumentAttachment(DocumentAttachmentEchoInfo documentAttachmentEchoInfo)
        {
            Echoing.UploadDocumentAttachment(documentAttachmentEchoInfo);
        }

        public DocumentAttachmentEchoInfo ReadDocumentAttachment(string documentAttachmentPath)
        {
            return EchoingAttachmentsDataAdapter.ReadDocumentAttachment(documentAttachmentPath);
        }

        public void UpdateAttachmentState(string documentAttachmentPath, EchoingFileState attachmentState)
        {
            EchoingAttachmentsDataAdapter.UpdateAttachmentState(documentAttachmentPath, attachmentState);
        }

        /// <summary>
        /// Unlike most record updates here, the user id is given by the caller, and the adapter's
        /// result is converted with ToOperationResult.
        /// </summary>
        public OperationResult<DocumentEchoInfo> UpdateDocumentState(string userId, string localPath, EchoingFileState state)
        {
            return EchoingDataAdapter.UpdateState(userId, localPath, state).ToOperationResult();
        }

        /// <summary>
        /// The last-used date is passed as a long and forwarded unchanged, with no conversion to
        /// DateTime.
        /// </summary>
        public void UpdateAttachmentLastUsedDate(string documentAttachmentPath, long attachmentLastUsedDate)
        {
            EchoingAttachmentsDataAdapter.UpdateAttachmentLastUsedDate(documentAttachmentPath, attachmentLastUsedDate);
        }

        /// <summary>
        /// Returns null when no local record exists. Unlike the official-flag refresh above, it
        /// does not check the current user id or rebuild the file name.
        /// </summary>
        public DocumentEchoInfo GetFreshDocumentEchoInfo(string filePath)
        {
            DocumentEchoInfo documentEchoInfo = ReadByLocalFileName(filePath);

            if (documentEchoInfo != null)
            {
                // Asks for AllInfo for the record's id and version, so the whole server
                // description is refreshed.
                var result = ZentaNorAdapter.GetDocumentInfo(documentEchoInfo.Id, documentEchoInfo.Version,
                    false, null, false, true, OptionalAttributesHolder.AllInfo);

                // On a failed request, the stale local record is returned without any sign of the
                // failure.
                if (result.HasResult)
                {
                    // The stored server description is replaced, and the object the data adapter
                    // returns becomes the record's NdDocumentEchoInfo.
                    documentEchoInfo.NdDocumentEchoInfo = EchoingDataAdapter.UpdateNdDocument(documentEchoInfo.Id, result.Result);
                }
            }
            return documentEchoInfo;
        }

        /// <summary>
        /// Looks up the current user before building the email so that the sender's display name,
        /// run through NullCheck, goes with the links and the host name. ConfigureAwait(false)
        /// means the rest of the method does not return to the caller's synchronization context.
        /// </summary>
        public async Task CreateEmailWithDocumentsLinks(List<DocumentLinkInfo> documentLinksInfo)
        {
            var userInfo = UserAdapter.GetCurrentUserInfo().ToResult();
            await EmailsCreator.CreateEmailWithDocumentsLinks(documentLinksInfo, HostSettings.Host, userInfo.NullCheck(info => userInfo.DisplayName)).ConfigureAwait(false);
        }

        /// <summary>
        /// Synchronous form for attachments. It uses the same user lookup as the link email but
        /// passes no host name.
        /// </summary>
        public void CreateEmailWithDocumentsAttachments(List<EmailDocumentAttachmentInfo> documentsInfo)
        {
            var userInfo = UserAdapter.GetCurrentUserInfo().ToResult();
            EmailsCreator.CreateEmailWithDocumentsAttachments(documentsInfo, userInfo.NullCheck(info => userInfo.DisplayName));
        }

        /// <summary>
        /// Calls the overload that takes one downloaded temporary file and its echo record, not a
        /// list of attachments.
        /// </summary>
        public void CreateEmailWithDownloadedDocument(string tempFilePath, DocumentEchoInfo echoInfo)
        {
            var userInfo = UserAdapter.GetCurrentUserInfo().ToResult();
            EmailsCreator.CreateEmailWithDocumentsAttachments(tempFilePath, echoInfo, userInfo.NullCheck(info => userInfo.DisplayName));
        }

        /// <summary>
        /// Combines attachments and links, so like the link email it also passes the configured
        /// host name.
        /// </summary>
        public void CreateEmailWithDocumentsAttachmentsAndLinks(List<EmailDocumentAttachmentInfo> documentsInfo, List<DocumentLinkInfo> documentLinksInfo)
        {
            var userInfo = UserAdapter.GetCurrentUserInfo().ToResult();
            EmailsCreator.CreateEmailWithDocumentsAttachmentsAndLinks(documentsInfo, documentLinksInfo, HostSettings.Host, userInfo.NullCheck(info => userInfo.DisplayName));
        }

        public OperationResult<GrantAccessRequestInfo> GetGrantAccessRequestInfo(string resourceId, string operationId = null)
        {
            return ZentaNorAdapter.GetGrantAccessRequestInfo(resourceId, operationId);
        }

        public OperationResult<GrantAccessRequestInfo> GetWorkspaceGrantAccessRequestInfo(string cabinetId, string parentAttributeValue, string childAttributeValue = null)
        {
            return ZentaNorAdapter.GetWorkspaceGrantAccessRequestInfo(cabinetId, parentAttributeValue, childAttributeValue);
        }

        /// <summary>
        /// The locker flag is stored against the current user's record for the file.
        /// </summary>
        public void UpdateIndependentProcessLocker(string fileName, bool independentProcessLockerState)
        {
            EchoingDataAdapter.UpdateIndependentProcessLocker(GetCurrentUserId().Result, fileName, independentProcessLockerState);
        }

        public OperationResult<NdDocumentInformation> GetItemInfo(string id, StorageItemType storageItemType)
        {
            return ZentaNorAdapter.GetItemInfo(id, storageItemType);
        }

        public OperationResult<StorageItemInfo> GetStorageItemInfo(string id, StorageItemType storageItemType)
        {
            return ZentaNorAdapter.GetStorageItemInfo(id, storageItemType);
        }

        /// <summary>
        /// Does nothing when the path has no attachment record. Otherwise it releases the
        /// attachment through the cache manager with the flag set to true.
        /// </summary>
        public void ForceCloseAttachment(string fileName)
        {
            DocumentAttachmentEchoInfo documentAttachmentEchoInfo =
                EchoingAttachmentsDataAdapter.ReadDocumentAttachment(fileName);
            if (documentAttachmentEchoInfo != null)
            {
                FileCacheManager.ReleaseDocumentAttachment(documentAttachmentEchoInfo, true);
            }
        }

        /// <summary>
        /// Forwards to the echoing process's document info update, even though the name here says
        /// Set. A null allowClosed is passed unchanged.
        /// </summary>
        public OperationResult SetDocumentInfo(string id, List<ProfileAttribute> profile, string name, bool? allowClosed = null)
        {
            return Echoing.UpdateDocumentInfo(id, profile, name, allowClosed);
        }

        /// <summary>
        /// Container renames and profile changes go through the echoing process, which returns the
        /// updated item information.
        /// </summary>
        public OperationResult<NdDocumentInformation> SetContainerInfo(StorageItemInfo itemInfo, List<ProfileAttribute> profile, string name)
        {
            return Echoing.UpdateContainerInfo(itemInfo, profile, name);
        }

        public OperationResult<DocumentPreviewResponse> GetDocumentPreviewUrl(string id, string version,
            ApiVersion apiVersion,
            string operationId = null)
        {
            return ZentaNorAdapter.GetDocumentPreviewUrl(id, version, apiVersion, operationId);
        }

        public OperationResult<UserInfo> GetUserInfoById(string userId)
        {
            return UserAdapter.GetUserInfo(userId);
        }

        public bool GetPreserveAttachmentMarkup()
        {
            return DocumentConversionSettings.PreserveAttachmentMarkup;
        }

        public bool GetWordAllowBackgroundSaving()
        {
            return SavingProcessSettings.WordAllowBackgroundSaving;
        }

        public void RespondEmail(DocumentInfo email, EmailResponseType responseType)
        {
            EmailsCreator.CreateResponseForEmail(email, responseType);
        }

        /// <summary>
        /// Lock, unlock and lock status calls go straight to the ZentaNor adapter, and no lock
        /// state is kept locally.
        /// </summary>
        public OperationResult Lock(string id, string comment)
        {
            return ZentaNorAdapter.Lock(id, comment);
        }

        public OperationResult Unlock(string id)
        {
            return ZentaNorAdapter.Unlock(id);
        }

        public OperationResult<LockInfoModel> GetDocumentLockStatus(string documentId)
        {
            return ZentaNorAdapter.GetDocumentLockStatus(documentId);
        }

        public OperationResult<string> GetDocumentCabinetId(string documentId)
        {
            return ZentaNorAdapter.GetDocumentCabinetId(documentId);
        }

        public OperationResult<string> GetDocumentRepositoryId(string documentId)
        {
            return ZentaNorAdapter.GetDocumentRepositoryId(documentId);
        }

        public NdDocumentEchoInfo GetNdDocumentInfo(string documentId)
        {
            return EchoingDataAdapter.GetNdDocument(documentId);
        }

        /// <summary>
        /// Reads the echoing process's state at call time, so repeated calls can return different
        /// values.
        /// </summary>
        public ConnectionToZentaNorState GetConnectionToZentaNorState()
        {
            return Echoing.ConnectionToZentaNorState;
        }

        public OperationResult<List<UserGroup>> GetCabinetUserGroups(string cabinetId)
        {
            return ZentaNorAdapter.GetCabinetUserGroups(cabinetId);
        }

        public OperationResult<ItemPermissionsInfo> GetDefaultACL(string id, StorageItemType itemType, CabinetInfo cabinetInfo, IList<ProfileValue> profileAttributes)
        {
            return ZentaNorAdapter.GetDefaultACL(id, itemType, cabinetInfo, profileAttributes);
        }

        public OperationResult<List<NdUserInfo>> GetUserGroupMembers(string userGroupId)
        {
            return ZentaNorAdapter.GetUserGroupMembers(userGroupId);
        }

        public OperationResult<List<UserGroupRights>> GetCabinetDefaultUserGroups(string cabinetId)
        {
            return ZentaNorAdapter.GetCabinetDefaultUserGroups(cabinetId);
        }

        /// <summary>
        /// All upload options go straight to the echoing process. The two copy-related flags
        /// default to false, so by default this method does not wait for the copy to the echo
        /// folder or delete the source afterwards.
        /// </summary>
        public OperationResult<DocumentInfo> UploadFile(
            string filePath,
            string documentName,
            StorageItemInfo filingContainer,
            List<ProfileAttribute> attributes,
            EmailMetadata emailMetadata = null,
            DateTime? emailSentDate = null,
            bool waitForFileCopyingToEchoFolder = false,
            bool deleteFileAfterCopyingToEchoFolder = false)
        {
            return Echoing.UploadFile(filePath, documentName, filingContainer, attributes, emailMetadata, emailSentDate, waitForFileCopyingToEchoFolder, deleteFileAfterCopyingToEchoFolder);
        }

        public OperationResult LinkDocuments(string documentId, List<string> documentsForLinking)
        {
            return ZentaNorAdapter.LinkDocuments(documentId, documentsForLinking);
        }

        /// <summary>
        /// The user id is given by the caller, and the label comes from the local store only.
        /// </summary>
        public string GetVersionLabel(string documentId, int versionNumber, string userId)
        {
            return EchoingDataAdapter.GetVersionLabel(documentId, versionNumber, userId);
        }

        public int GetOutlookEmailUploadLimit()
        {
            return EmailFilingSettings.EmailUploadLimit;
        }

        public RegionStates GetOutlookNavigationPaneRegionState()
        {
            return OutlookViewSettings.OutlookNavigationPaneRegionStateSetting;
        }

        /// <summary>
        /// Unlike CreateEmailWithDocumentsLinks, the host name and user name come from the caller
        /// instead of the settings and user adapters. Subject, recipients, text, download
        /// permission and expiry are forwarded too.
        /// </summary>
        public async Task CreateEmailWithDocumentsLinksExtended(List<DocumentLinkInfo> documentLinksInfo, string hostName, string userName, 
            string subject = null, List<string> recipients = null, string text = null, bool allowDownloadForSecuredLinks = false, DateTime? expirationDate = null)
        {
            await EmailsCreator.CreateEmailWithDocumentsLinks(documentLinksInfo, hostName, userName, subject, recipients, text, allowDownloadForSecuredLinks, expirationDate).ConfigureAwait(false);
        }

        /// <summary>
        /// Takes the user info lookup's Result directly and passes it through NullCheck to read the
        /// display name.
        /// </summary>
        public string GetCurrentUserName()
        {
            return UserAdapter.GetCurrentUserInfo().Result.NullCheck(info => info.DisplayName);
        }

        public bool CheckNdLocationColumnAddedToFolder(string folderId, string viewName)
        {
            // Records whether the location column has been added are kept per folder id and view
            // name pair.
            return FolderViewDataAdapter.CheckNdLocationColumnAddedToFolder(folderId, viewName);
        }

        public void UpdateNdLocationColumnInfo(string folderId, string viewName, bool hasBeenAdded)
        {
            FolderViewDataAdapter.UpdateNdLocationColumnInfo(folderId, viewName, hasBeenAdded);
        }

        public bool GetDeliverSecuredLinkEnabled()
        {
            return VisualSettings.DeliverSecuredLinkEnabled;
        }

        public bool GetDeDupeEML()
        {
            return EmailFilingSettings.DeDupeEML;
        }

        /// <summary>
        /// Returns the UnicodeInEML setting under this method's name.
        /// </summary>
        public bool GetSaveEmailBodiesWithRdo()
        {
            return EmailFilingSettings.UnicodeInEML;
        }

        /// <summary>
        /// Forwards to the adapter's container storage item lookup, together with the optional
        /// operation id.
        /// </summary>
        public OperationResult<StorageItemInfo> GetContainerInfo(string id, string operationId = null)
        {
            return ZentaNorAdapter.GetContainerStorageItemInfo(id, operationId);
        }

        public bool GetConvertToMht()
        {
            return EmailFilingSettings.ConvertToMht;
        }

        public string GetCompareDialogExtendedExtensions()
        {
            return WordCompareSettings.CompareDialogExtendedExtensions;
        }

        public bool GetFileSMIMEDecrypted()
        {
            return EmailFilingSettings.FileSMIMEDecrypted;
        }

        public OperationResult<List<string>> GetUserGroups()
        {
            return ZentaNorAdapter.GetUserGroups();
        }
    }
}
