/*
 * Saves documents and their metadata to the document server and returns a chain of after-save
 * commands for the caller to run. Save picks one of four paths from the selected item, the locally
 * echoed copy and the overwrite answer: create a new document, update the open one, add a version,
 * or overwrite another document. These paths check out or register the item, run metadata updates
 * through UpdateDocumentMetadata with an optional rollback, and keep the local echo record in
 * step. They then link saving-event, stamp, save-as, title, upload and saved-event commands
 * through their OnSuccess and OnFail properties. The class also creates Outlook messages and
 * attachments, chooses an email duplicate search strategy, and sets document permissions.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Runtime.Remoting.Messaging;
using ZentaNor.Client.BusinessLogic.EmailDedupSearch;
using ZentaNor.Client.BusinessLogic.Properties;
using ZentaNor.Client.COM.States;
using ZentaNor.Client.Common.Contracts;
using ZentaNor.Client.Common.Contracts.AfterSaveCommands.Model;
using ZentaNor.Client.Common.Contracts.Enums;
using ZentaNor.Client.Common.Contracts.Infrastructure;
using ZentaNor.Client.Common.Contracts.Interfaces;
using ZentaNor.Client.Common.Contracts.Models;
using ZentaNor.Client.Common.Contracts.Models.COM;
using ZentaNor.Client.Common.Helpers;
using ZentaNor.Rest.Contracts.Enums;
using ZentaNor.Rest.Contracts.Enums.V2;
using ZentaNor.Rest.Contracts.Models;
using ZentaNor.Rest.Contracts.Models.V1;
using ZentaNor.Rest.Contracts.Models.V2;

namespace ZentaNor.Client.BusinessLogic
{
    /// <summary>
    /// Holds no per-save state apart from MarkVersionAsOfficialOnUpload, so the same instance
    /// serves every save; each operation reads what it needs from the SaveModel passed in.
    /// </summary>
    public class MetadataPersistenceManager
    {
        /// <summary>
        /// Directory types in which email duplicate search runs; a cabinet root is matched
        /// separately in SearchDuplicates by comparing ids, not by type.
        /// </summary>
        private readonly List<StorageItemType> storageItemTypesForCheckDuplicates;
        private readonly IFileCacheManager fileCacheManager;
        private readonly IUserAdapter userAdapter;
        private readonly IEchoingDataAdapter dataAdapter;
        private readonly IZentaNorAdapter documentsAdapter;
        private readonly ICheckoutManager checkoutManager;
        private readonly IFileInfoHelper fileInfoHelper;
        private readonly IExceptionLogger exceptionLogger;
        private readonly IRecentLocationsAdapter recentLocationsAdapter;
        private readonly INdDocumentsBackupManager backupManager;
        private readonly IEmailFilingSettings emailFilingSettings;
        private readonly IDocumentStatusesAdapter documentStatusesAdapter;
        /// <summary>
        /// Used when duplicate filing is not allowed; the container strategy on the next line is
        /// used when it is.
        /// </summary>
        private readonly IEmailDedupSearchStrategy cabinetEmailDedupSearchStrategy;
        private readonly IEmailDedupSearchStrategy containerEmailDedupSearchStrategy;
        private readonly IExtensibilityDataAdapter extensibilityDataAdapter;

        public MetadataPersistenceManager(
            IFileCacheManager fileCacheManager, 
            IUserAdapter userAdapter, 
            IEchoingDataAdapter dataAdapter, 
            IZentaNorAdapter documentsAdapter, 
            IRecentLocationsAdapter recentLocationsAdapter, 
            ICheckoutManager checkoutManager, 
            IFileInfoHelper fileInfoHelper,
            IExceptionLogger exceptionLogger,
            INdDocumentsBackupManager backupManager,
            IEmailFilingSettings emailFilingSettings,
            IDocumentStatusesAdapter documentStatusesAdapter,
            IEmailDedupSearchStrategy cabinetEmailDedupSearchStrategy,
            IEmailDedupSearchStrategy containerEmailDedupSearchStrategy,
            IExtensibilityDataAdapter extensibilityDataAdapter)
        {
            this.fileCacheManager = fileCacheManager;
            this.userAdapter = userAdapter;
            this.dataAdapter = dataAdapter;
            this.documentsAdapter = documentsAdapter;
            this.recentLocationsAdapter = recentLocationsAdapter;
            this.checkoutManager = checkoutManager;
            this.fileInfoHelper = fileInfoHelper;
            this.exceptionLogger = exceptionLogger;
            this.backupManager = backupManager;
            this.emailFilingSettings = emailFilingSettings;
            this.documentStatusesAdapter = documentStatusesAdapter;
            this.cabinetEmailDedupSearchStrategy = cabinetEmailDedupSearchStrategy;
            this.containerEmailDedupSearchStrategy = containerEmailDedupSearchStrategy;
            this.extensibilityDataAdapter = extensibilityDataAdapter;

            // Filled once here and never changed, so SearchDuplicates sees the same four types on
            // every call.
            storageItemTypesForCheckDuplicates = new List<StorageItemType>
                {
                    StorageItemType.Folder,
                    StorageItemType.Email,
                    StorageItemType.EmailMessage,
                    StorageItemType.GenericMessage
                };
        }


        /// <summary>
        /// When true, a new version is created non-official on the server and the upload command
        /// sets it official instead; when false, the official flag goes straight to
        /// CreateDocumentVersion.
        /// </summary>
        public bool MarkVersionAsOfficialOnUpload { get; set; }


        /// <summary>
        /// Creates a message document on the server, then passes the result through
        /// ProcessOutlookDocumentCreationResult, which registers the checkout and creates the local
        /// checked-out echo file.
        /// </summary>
        public OperationResult<DocumentEchoInfo> CreateMessage(bool isCabinetDestination, string directoryId, DocumentInfo documentInfo,
            EmailMetadata messageInfo, DateTime? modified = null, bool? allowClosedAttributes = null, string operationId = null)
        {
            // Attributes are taken for a new document, not an overwrite (second argument false),
            // and the current user id is read with a null-conditional, so a null user result
            // passes null.
            return ProcessOutlookDocumentCreationResult(
                documentsAdapter
                    .CreateMessage(documentInfo.FileName, isCabinetDestination, directoryId, documentInfo.ProfileAttributes.GetAttributesListForNewDocument(isCabinetDestination, false), 
                        documentInfo.Permissions, documentInfo.IsAclFrozen, messageInfo, modified, new byte[1], ShouldAddDocumentToRecent(documentInfo.Extension),
                        allowClosedAttributes, operationId, userAdapter.GetCurrentUserId()?.Result));
        }

        /// <summary>
        /// Same flow as CreateMessage but without message metadata, modified date or user id; the
        /// recents flag again comes from ShouldAddDocumentToRecent.
        /// </summary>
        public OperationResult<DocumentEchoInfo> CreateDocumentForOutlookAttachment(bool isCabinetDestination, string directoryId, DocumentInfo documentInfo,
            bool? allowClosedAttributes = null, string operationId = null)
        {
            return ProcessOutlookDocumentCreationResult(
                documentsAdapter
                    .CreateDocument(documentInfo.FileName, isCabinetDestination, directoryId, documentInfo.ProfileAttributes.GetAttributesListForNewDocument(isCabinetDestination, false), 
                        documentInfo.Permissions, documentInfo.IsAclFrozen, ShouldAddDocumentToRecent(documentInfo.Extension),
                        allowClosedAttributes, operationId));
        }

        /// <summary>
        /// Returns an empty successful result unless email data is present, the permissions pass
        /// ShoulSearchDuplicatedEmails, and the target is one of the listed directory types or the
        /// cabinet itself.
        /// </summary>
        public OperationResult<DuplicationSearchResult> SearchDuplicates(string cabinetId, StorageItemType directoryType, 
            string directoryId, EmailDuplicateSearchData emailDuplicateSearchData, List<ProfileAttribute> profileAttributes,
            List<NdDocumentPermission> permissions, string parentWorkspaceId, string operationId = null)
        {
            // Ordinal comparison; for example cabinetId "C1" and directoryId "C1" give true even
            // when directoryType is not in the list. A null cabinetId throws
            // NullReferenceException here.
            var isSearchingInCabinet = cabinetId.Equals(directoryId);

            if (emailDuplicateSearchData != null && 
                ShoulSearchDuplicatedEmails(permissions) &&
                (storageItemTypesForCheckDuplicates.Contains(directoryType) || isSearchingInCabinet))
            {
                // With AllowDuplicatesFiling false the cabinet strategy is used; with it true the
                // container strategy is used. Both receive identical arguments.
                if (!emailFilingSettings.AllowDuplicatesFiling)
                {
                    return cabinetEmailDedupSearchStrategy.SearchDuplicates(cabinetId, directoryType, directoryId, emailDuplicateSearchData, profileAttributes, parentWorkspaceId, operationId);
                }

                return containerEmailDedupSearchStrategy.SearchDuplicates(cabinetId, directoryType, directoryId, emailDuplicateSearchData, profileAttributes, parentWorkspaceId, operationId);
            }

            // An empty DuplicationSearchResult means no duplicates were searched for.
            return OperationResult.Successful(new DuplicationSearchResult());
        }

        /// <summary>
        /// Chooses one save path, then appends a step that records the recent location and passes
        /// the after-save command through unchanged.
        /// </summary>
        public OperationResult<BaseAfterSaveCommand> Save(SaveModel saveModel, bool anotherUserHasUpdatedDocument = false)
        {
            OperationResult<BaseAfterSaveCommand> saveResult;
            // A missing selection, or an overwrite answer of Undefined or SaveAsNew, always
            // creates a new document, even when an item is selected.
            if (saveModel.SelectedItemModel == null || OverwriteIsNew(saveModel))
            {
                saveResult = CreateNewDocument(saveModel);
            }
            else if (saveModel.DocumentEchoInfo != null &&
                     saveModel.DocumentEchoInfo.NdDocumentEchoInfo.Identifier == saveModel.SelectedItemModel.Identifier &&
                     saveModel.DocumentEchoInfo.Version == saveModel.SelectedItemModel.Version)
            {
                // The open echo copy has the same identifier and version as the selected item, so
                // the save targets the document already open.
                saveResult = UpdateCurrentNdDocument(saveModel);
            }
            else if (saveModel.IsNewVersion)
            {
                // A different document or version was selected and a new version was requested;
                // the flag about another user's update only reaches this path.
                saveResult = CreateNewVersionWithRenviDex(saveModel, anotherUserHasUpdatedDocument);
            }
            else
            {
                // Remaining case: overwrite the selected document's existing version.
                saveResult = OverwriteAnotherDocument(saveModel);
            }

            // The recent location is saved with two callbacks, one adding a workspace to recents
            // by profile values and one updating the common recent location; the command from the
            // save path is returned as is.
            return saveResult.ContinueWith(cmd =>
            {
                RecentLocationsHelper.SaveRecentLocation(exceptionLogger, saveModel.SelectedDirectoryModel, saveModel.CabinetInfo,
                saveModel.ProfileAttributes, saveModel.LocationPath, (cabinetId, parentAttributeValue, childAttributeValue) =>
                                                                                                {
                                                                                                    return documentsAdapter
                                                                                                        .AddWorkspaceToRecentByProfile(cabinetId, parentAttributeValue, childAttributeValue);
                                                                                                },
                recentLocation =>
                {
                    recentLocationsAdapter.UpdateCommonRecentLocation(recentLocation);
                });

                return cmd;
            });
        }

        /// <summary>
        /// Re-saves content of an already echoed file: looks up its echo record by local file name
        /// and builds the overwrite-current command chain without any server metadata update.
        /// </summary>
        public OperationResult<BaseAfterSaveCommand> SaveContent(SaveModel model)
        {
            var echoinfo = dataAdapter.ReadByLocalFileName(model.InitialFileName);
            // Keeps the local content-server flag in step with the selected item when they differ;
            // nothing is updated when no item is selected.
            if (model.SelectedItemModel != null && echoinfo.NdDocumentEchoInfo.ContentServerSupported != model.SelectedItemModel.ContentServerSupported)
            {
                dataAdapter.UpdateContentServerSupported(model.SelectedItemModel);
            }
            // Only the listed fields are copied, so values such as SelectedItemModel, FileName and
            // ProfileAttributes keep their defaults in the new model.
            var newSaveModel = new SaveModel
            {
                InitialFileName = model.InitialFileName,
                DocumentEchoInfo = echoinfo,
                AddToRecent = model.AddToRecent,
                IsNew = model.IsNew,
                IsNewVersion = model.IsNewVersion,
                IsNewCopy = model.IsNewCopy,
                IsOfficialVersion = model.IsOfficialVersion,
                OverwriteConfirmationAnswer = model.OverwriteConfirmationAnswer,
                OriginalDocumentOfficialVersion = model.OriginalDocumentOfficialVersion
            };
            // The command chain is wrapped as an operation result directly; no checkout is done on
            // this path.
            return GetOverwriteCurrentDocCommands(newSaveModel).ToOperationResult();
        }

        /// <summary>
        /// Sets permissions first, then, only if freezeAcl has a value, freezes or unfreezes the
        /// ACL; with freezeAcl null the permission result is returned.
        /// </summary>
        public OperationResult UpdateDocumentPermissions(string envelopeId, ICollection<NdDocumentPermission> permissions, bool? freezeAcl)
        {
            return
                documentsAdapter.SetDocumentPermissions(envelopeId, permissions)
                .ContinueWith(result => !freezeAcl.HasValue ? 
                    result : 
                    documentsAdapter.FreezeUnfreezeDocumentAcl(envelopeId, freezeAcl.Value));
        }

        /// <summary>
        /// Decides whether to search for duplicate emails from the permissions to be applied; null
        /// permissions always mean search.
        /// </summary>
        private bool ShoulSearchDuplicatedEmails(List<NdDocumentPermission> permissions)
        {
            if (permissions == null)
            {
                return true;
            }

            var currentUser = userAdapter.GetCurrentUserId()?.Result;
            // True only if some entry is for a user other than the current one (case-insensitive)
            // and grants Administer, Edit, View or Share. For example, a list holding only the
            // current user gives false, and so does an empty list.
            return permissions.Any(i => !string.Equals(currentUser, i.User, StringComparison.OrdinalIgnoreCase) && (i.Administer || i.Edit || i.View || i.Share));
        }

        /// <summary>
        /// Shared tail of the Outlook creation methods: registers the new document as checked out
        /// to the current user, then creates the echo file and stores the document info.
        /// </summary>
        private OperationResult<DocumentEchoInfo> ProcessOutlookDocumentCreationResult(OperationResult<DocumentInfo> createOperation)
        {
            return createOperation
                .ContinueWith<DocumentInfo, DocumentInfo>(
                    info =>
                        {
                            // Registration comes before the echo file is created, with the id,
                            // version and version label returned by the server.
                            checkoutManager.RegisterNewDocument(info.Id, info.Version, info.VersionLabel, userAdapter.GetCurrentUserId().ToResultOrException());
                            return info;
                        })
                .ContinueWith(
                    info =>
                        {
                            // The echo file is created in the checked-out state; the document info
                            // is then saved through the data adapter and the echo info is
                            // returned.
                            var echoInfo = fileCacheManager.CreateUniqueEchoingFile(info, EchoingFileState.Checkedout);
                            dataAdapter.SaveNdDocument(info);
                            return echoInfo;
                        });
        }

        /// <summary>
        /// Updates the document that is already open: checks it out, applies name, version info,
        /// profile and permission changes in that order, then builds the overwrite-current command
        /// chain.
        /// </summary>
        private OperationResult<BaseAfterSaveCommand> UpdateCurrentNdDocument(SaveModel saveModel)
        {
            // A new-version request is handed to CreateNewVersionWithRenviDex without the flag
            // about another user's update.
            if (saveModel.IsNewVersion)
            {
                return CreateNewVersionWithRenviDex(saveModel);
            }

            // When the current user id result is null, checkout is skipped and treated as success.
            // No rollback action is passed, so a failed metadata update leaves the checkout in
            // place.
            return (userAdapter.GetCurrentUserId().ToResult() != null ?
                                                    checkoutManager.Checkout(saveModel.SelectedItemModel.Id, saveModel.SelectedItemModel.Version, userAdapter.GetCurrentUserId().ToResultOrException(), saveModel.AddToRecent.GetValueOrDefault(true)) :
                                                    OperationResult.Successful(true))
                .ContinueWith(_ => UpdateDocumentMetadata(null,
                    new UpdateMetaDataOperationInfo(() => UpdateDocumentNameIfNeeded(saveModel), Resources.FailedToUpdateDocumentNamePart),
                    new UpdateMetaDataOperationInfo(() => UpdateVersionInfoIfNeeded(saveModel, saveModel.SelectedItemModel.Id, saveModel.SelectedItemModel.Version), Resources.FailedToUpdateVersionInfoPart),
                    new UpdateMetaDataOperationInfo(() => UpdateProfileIfNeeded(saveModel), Resources.FailedToUpdateProfileAttributesPart),
                    new UpdateMetaDataOperationInfo(() => UpdatePermissionsIfNeeded(saveModel), Resources.FailedToUpdateSecurityDataPart))
                .ContinueWith(() => GetOverwriteCurrentDocCommands(saveModel)));
        }

        /// <summary>
        /// Creates a new server document, logs copy history when it is a copy, sets version info
        /// with deletion as rollback, registers the checkout, creates the echo file, builds the
        /// new-document command chain and adds the parent workspace to recents.
        /// </summary>
        private OperationResult<BaseAfterSaveCommand> CreateNewDocument(SaveModel saveModel)
        {
            var clientContext = TryInitializeClientContext(saveModel);
            var isOverwriteNew = OverwriteIsNew(saveModel);
            // An overwrite-as-new starts in the selected item's cabinet; the block below may
            // replace both the container and the cabinet flag.
            var isCabinetDestination = isOverwriteNew || saveModel.IsCabinetDestination;
            var filingContainerId = isOverwriteNew ? saveModel.SelectedItemModel.CabinetId : saveModel.FilingContainerId;
            var isCopy = saveModel.OriginalDocumentId != null 
                         && saveModel.SelectedItemModel == null |isOverwriteNew;

            var getNewDocumentLocationResult = OperationResult.Successful<StorageItemInfo>();

            // For overwrite-as-new, an explicit container id wins; otherwise the location is read
            // from the original document's location tree.
            if (isOverwriteNew)
            {
                if (!string.IsNullOrWhiteSpace(saveModel.OverwriteAsNewDocumentContainerContainerId))
                {
                    filingContainerId = saveModel.OverwriteAsNewDocumentContainerContainerId;
                    // The destination counts as a cabinet only when the given container id equals
                    // the selected item's cabinet id.
                    isCabinetDestination = string.Equals(saveModel.SelectedItemModel.CabinetId, filingContainerId);
                }
                else
                {
                    // Foldering is forced only for a SaveAsNew answer; an Undefined answer accepts
                    // any single leaf container.
                    getNewDocumentLocationResult = GetDocumentLocationToOverwriteNewDocument(saveModel.SelectedItemModel.Id, saveModel.OverwriteConfirmationAnswer.GetValueOrDefault() == OverwriteConfirmationResult.SaveAsNew);
                    // If the lookup failed, its Result is null, so the container id becomes null
                    // and the cabinet flag false; the failed result heads the chain below.
                    filingContainerId = getNewDocumentLocationResult?.Result?.Id;
                    isCabinetDestination = getNewDocumentLocationResult?.Result?.ItemType == StorageItemType.FileCabinet;
                }
            }
            
            return 
                getNewDocumentLocationResult
                    .ContinueWith(
                        () =>
                        {
                            // Attributes are taken for a new document, with the overwrite flag
                            // passed through so overwrite-as-new gets its own attribute set.
                            var profileAttributesForNewNdDocument = saveModel.ProfileAttributes.GetAttributesListForNewDocument(isCabinetDestination, isOverwriteNew);
                            
                            // The server file name is the chosen name plus a dot plus the selected
                            // extension, for example "Report" and "docx" give "Report.docx".
                            return
                                documentsAdapter.CreateDocument(
                                    saveModel.FileName + "." + saveModel.SelectedExtension.Extension,
                                    isCabinetDestination,
                                    filingContainerId,
                                    profileAttributesForNewNdDocument,
                                    saveModel.Permissions,
                                    saveModel.FreezeAcl,
                                    saveModel.AddToRecent,
                                    saveModel.AllowClosedAttributes);
                        })
                    .ContinueWith(document =>
                    {
                        // For copies, a copied-to entry is logged on the original and a
                        // copied-from history entry on the new document, with ", label" added only
                        // when the original has a version label.
                        if (isCopy)
                        {
                            documentsAdapter.RegisterDocumentCopiedLogAction(saveModel.OriginalDocumentId, string.Format("Copied Document Copied to {0} (renviDex)", document.Identifier));
                            var historyMessage = string.Format("New Document Copied from {0}{1} (renviDex)", saveModel.OriginalDocumentIdentifier,
                                string.IsNullOrWhiteSpace(saveModel.OriginalDocumentVersionLabel) ? string.Empty : string.Format(", {0}", saveModel.OriginalDocumentVersionLabel));
                            documentsAdapter.RegisterDocumentHistoryAction(document.Id, historyMessage);
                        }

                        // The next step updates version info and deletes this new document if that
                        // update fails, then passes the document on.
                        return document;
                    })
                    .ContinueWith(document =>
                                    UpdateDocumentMetadata(
                                            () => documentsAdapter.DeleteDocument(document.Id),
                                            new UpdateMetaDataOperationInfo(() => UpdateVersionInfoIfNeeded(saveModel, document.Id, document.Version), Resources.FailedToUpdateVersionInfoPart))
                                        .WithResult(document))
                  .ContinueWith(info =>
                                    {
                                        // A third-party client context queues an extensibility
                                        // task for the new document; the last argument is false
                                        // here.
                                        if (clientContext != null)
                                        {
                                            extensibilityDataAdapter.AddTaskQueueItem(info.Id, userAdapter.GetCurrentUserId().ToResultOrException(), clientContext.ClientId, clientContext.ClientSecret, false);
                                        }

                                        checkoutManager.RegisterNewDocument(info.Id, info.Version, info.VersionLabel, userAdapter.GetCurrentUserId().ToResultOrException());
                                        return info;
                                    })
                    .ContinueWith(
                        info =>
                            {
                                // Fills a missing repository id from the cabinet info, or leaves
                                // null when no cabinet info is set.
                                if (string.IsNullOrEmpty(info.RepositoryId))
                                {
                                    info.RepositoryId = saveModel.CabinetInfo?.RepositoryId;
                                }

                                // The echo file is created checked out and the info stored locally
                                // before the command chain is built from the returned echo info.
                                var echoInfo = fileCacheManager.CreateUniqueEchoingFile(info, EchoingFileState.Checkedout);
                                dataAdapter.SaveNdDocument(info);
                                return echoInfo;
                            })
                    .ContinueWith(dei => GetNewDocumentCommands(dei, saveModel))
                    .ContinueWith(addResult => documentsAdapter
                                                   .AddWorkspaceToRecent(saveModel.ParentCabinetId, saveModel.ParentWorkspaceId)
                                                   .WithResult(addResult));
        }

        /// <summary>
        /// Finds the single container to hold a new document that replaces documentId;
        /// forceFoldering requires that container to be a folder.
        /// </summary>
        private OperationResult<StorageItemInfo> GetDocumentLocationToOverwriteNewDocument(string documentId, bool forceFoldering)
        {
            // Starts as a failed result; it stays that way when the tree is missing or has no
            // single leaf.
            var result = new OperationResult<StorageItemInfo>
            {
                StatusMessage = Client.Common.Contracts.Properties.Resources.UnknownFillingLocation,
                Status = OperationStatus.Failed
            };

            var locationTreeResult = documentsAdapter.GetDocumentLocationsTree(documentId);
            if (locationTreeResult?.HasResult == true)
            {
                var lastContainers = GetLastContainersOfTheTree(locationTreeResult.Result);
                // Exactly one leaf is needed; for example a document filed in two folders gives
                // two leaves and the unknown-location failure.
                if (lastContainers.Count == 1)
                {
                    var container = lastContainers.First();
                    // With foldering forced, a leaf that is not a folder (such as a cabinet) gives
                    // the invalid-cabinet failure instead.
                    if (forceFoldering && container.Type != StorageItemType.Folder)
                    {
                        result = new OperationResult<StorageItemInfo>
                        {
                            StatusMessage = Client.Common.Contracts.Properties.Resources.InvalidFileCabinet,
                            Status = OperationStatus.Failed
                        };
                    }
                    else
                    {
                        result = OperationResult.Successful(new StorageItemInfo
                        {
                            Id = container.Id,
                            ItemType = container.Type,
                        });
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Collects the leaves of the location tree in depth-first order.
        /// </summary>
        private List<LocationsTree> GetLastContainersOfTheTree(LocationsTree treeNode)
        {
            var result = new List<LocationsTree>();
            WalkToLastTreeNode(treeNode, result);
            return result;
        }

        /// <summary>
        /// A node with children is recursed into and never added; for example root -&gt; {A, B
        /// -&gt; {C}} yields [A, C]. A lone root with no children yields [root].
        /// </summary>
        private void WalkToLastTreeNode(LocationsTree treeNode, List<LocationsTree> result)
        {
            if (treeNode.ChildItems?.Any() == true)
            {
                foreach (var childItem in treeNode.ChildItems)
                {
                    WalkToLastTreeNode(childItem, result);
                }
            }
            else
            {
                result.Add(treeNode);
            }
        }

        /// <summary>
        /// Adds a version to the selected document, checks it out, applies name, profile and
        /// permission changes with version deletion as rollback, reloads full info, creates the
        /// echo file and builds the new-version command chain. On failure the new version is
        /// checked in again.
        /// </summary>
        private OperationResult<BaseAfterSaveCommand> CreateNewVersionWithRenviDex(SaveModel saveModel, bool anotherUserHasUpdatedDocument = false)
        {
            var clientContext = TryInitializeClientContext(saveModel);

            // The echoed version is sent as the base only when the echo belongs to the same
            // document identifier; otherwise null. The official flag is sent only when
            // MarkVersionAsOfficialOnUpload is false.
            var newVersionStorageItemInfoResult = documentsAdapter.CreateDocumentVersion(
                                            saveModel.SelectedItemModel.Id,
                                            saveModel.DocumentEchoInfo != null && saveModel.DocumentEchoInfo.NdDocumentEchoInfo.Identifier == saveModel.SelectedItemModel.Identifier ?
                                                                                        (int?)saveModel.DocumentEchoInfo.Version :
                                                                                        (int?)null,
                                            saveModel.SelectedExtension.Extension,
                                            saveModel.VersionDescription,
                                            saveModel.VersionName,
                                            !MarkVersionAsOfficialOnUpload && saveModel.IsOfficialVersion,
                                            saveModel.IsSubVersion,
                                            CheckOutState.Unedited,
                                            false,
                                            saveModel.AddToRecent);

            // Checks out the new version under the current user; the selected item's own version
            // is not checked out.
            var checkoutResult = newVersionStorageItemInfoResult
                   .ContinueWith(newVerInfo =>
                       checkoutManager.Checkout(newVerInfo.Id, newVerInfo.Version, userAdapter.GetCurrentUserId().ToResultOrException(), saveModel.AddToRecent.GetValueOrDefault(true)));

            OperationResult<BaseAfterSaveCommand> saveResult;
            // Profile update is forced for new versions, and version info is not updated here
            // because name and description were already passed to CreateDocumentVersion.
            try
            {
                saveResult = checkoutResult
                   .ContinueWith(_ =>
                                    UpdateDocumentMetadata(
                                            () => documentsAdapter.DeleteDocumentVersion(newVersionStorageItemInfoResult.Result.Id, newVersionStorageItemInfoResult.Result.Version),
                                            new UpdateMetaDataOperationInfo(() => UpdateDocumentNameIfNeeded(saveModel), Resources.FailedToUpdateDocumentNamePart),
                                            new UpdateMetaDataOperationInfo(() => UpdateProfileIfNeeded(saveModel, true), Resources.FailedToUpdateProfileAttributesPart),
                                            new UpdateMetaDataOperationInfo(() => UpdatePermissionsIfNeeded(saveModel), Resources.FailedToUpdateSecurityDataPart))
                                        .ToEmptyResult<DocumentInfo>())
                   .ContinueWith(_ => documentsAdapter
                       .GetDocumentInfo(newVersionStorageItemInfoResult.Result.Id, null, false, null, false, true, OptionalAttributesHolder.MetadataPersistenceManagerCreateNewVersion, true, false)
                       .ContinueWith(fullInfo =>
                       {
                           // Full info is read with no version argument, so version, label,
                           // extension and modified time are replaced with the values of the
                           // version just created.
                           fullInfo.Version = newVersionStorageItemInfoResult.Result.Version;
                           fullInfo.VersionLabel = newVersionStorageItemInfoResult.Result.VersionLabel;
                           fullInfo.Extension = newVersionStorageItemInfoResult.Result.Extension;
                           fullInfo.LastModified = newVersionStorageItemInfoResult.Result.LastModified;
                           // Checksum data comes from the matching version entry; if no entry
                           // matches, both checksum fields become null.
                           var versionInfo = fullInfo.Versions?.Versions?.FirstOrDefault(version => version.Number == newVersionStorageItemInfoResult.Result.Version);
                           fullInfo.ChecksumAlgorithm = versionInfo?.ChecksumAlgorithm;
                           fullInfo.Checksum = versionInfo?.Checksum;
                           return fullInfo;
                       }))
                   .ContinueWith(
                       info =>
                           {
                               // The queued task carries the same official flag that was sent to
                               // CreateDocumentVersion.
                               if (clientContext != null)
                               {
                                   extensibilityDataAdapter.AddTaskQueueItem(info.Id, 
                                       userAdapter.GetCurrentUserId().ToResultOrException(), 
                                       clientContext.ClientId, 
                                       clientContext.ClientSecret, 
                                       !MarkVersionAsOfficialOnUpload && saveModel.IsOfficialVersion);
                               }

                               return fileCacheManager.CreateUniqueEchoingFile(info, EchoingFileState.Checkedout);
                           })
                   .ContinueWith(documentVersion => GetNewRenviDexVersionCommands(documentVersion, saveModel, anotherUserHasUpdatedDocument));
            }
            catch (Exception ex)
            {
                // The exception is logged, the new version is checked in if it was created, and
                // the exception is rethrown to the caller.
                exceptionLogger.Log(ex);
                newVersionStorageItemInfoResult.Result.NullCheck(
                    result => checkoutManager.Checkin(saveModel.SelectedItemModel.Id, result.Version, userAdapter.GetCurrentUserId().ToResultOrException(), true),
                    null);
                throw;
            }

            // A failed chain with a created version checks that version in, using the selected
            // document id and the new version number.
            if (!saveResult.IsSuccessful && newVersionStorageItemInfoResult.HasResult)
            {
                checkoutManager.Checkin(saveModel.SelectedItemModel.Id, newVersionStorageItemInfoResult.Result.Version, userAdapter.GetCurrentUserId().ToResultOrException(), true);
            }

            return saveResult;
        }

        /// <summary>
        /// Overwrites the selected document's existing version: checks it out, prepares or creates
        /// its echo file, applies metadata updates, and returns the overwrite-other command chain.
        /// It checks in again when checkout or an update fails.
        /// </summary>
        private OperationResult<BaseAfterSaveCommand> OverwriteAnotherDocument(SaveModel saveModel)
        {
            var clientContext = TryInitializeClientContext(saveModel);

            // The checkout result carries a bool; a successful call with false is treated as the
            // version already being open.
            var checkoutResult = checkoutManager.Checkout(saveModel.SelectedItemModel.Id, saveModel.SelectedItemModel.Version, userAdapter.GetCurrentUserId().ToResultOrException(), saveModel.AddToRecent.GetValueOrDefault(true));
            
            if (checkoutResult.IsSuccessful)
            {
                // Returns an AlreadyOpenedError failure with version and name, without checking
                // in.
                if (!checkoutResult.Result)
                {
                    return new OperationResult<BaseAfterSaveCommand>
                    {
                        Status = OperationStatus.Failed,
                        StatusMessage = string.Format(Client.Common.Properties.Resources.AlreadyOpenedError, saveModel.SelectedItemModel.Version, saveModel.SelectedItemModel.Name)
                    };
                }

                // Looks for this user's echo record of the same id and version; more than one
                // match makes SingleOrDefault throw.
                var echo = dataAdapter
                    .ReadByIdAndVersion(userAdapter.GetCurrentUserId().ToResultOrException(), saveModel.SelectedItemModel.Id, saveModel.SelectedItemModel.Version)
                    .SingleOrDefault();
                if (echo != null)
                {
                    // An existing local file has unuploaded changes backed up and its read-only
                    // attribute cleared before it is reused.
                    if (fileInfoHelper.Exists(echo.LocalFileName))
                    {
                        backupManager.BackupFileIfHasNotUploadedChanges(echo, false);
                        fileInfoHelper.ResetReadOnlyAttribute(echo.LocalFileName);
                    }

                    // The record returned by UpdateState replaces echo, so the command chain uses
                    // the updated record.
                    echo = dataAdapter.UpdateState(echo.UserId, echo.LocalFileName, EchoingFileState.Checkedout);
                }
                else
                {
                    // With no local echo record, the extensibility task is queued and a new
                    // checked-out echo file is created from the selected item.
                    if (clientContext != null)
                    {
                        extensibilityDataAdapter.AddTaskQueueItem(saveModel.SelectedItemModel.Id, userAdapter.GetCurrentUserId().Result, clientContext.ClientId, clientContext.ClientSecret, false);
                    }

                    echo = fileCacheManager.CreateUniqueEchoingFile(saveModel.SelectedItemModel, EchoingFileState.Checkedout);
                }


                // Four updates run in order with no rollback action; on success the
                // overwrite-other command chain is built from the echo record above.
                var updateMetaDataOperationsResult = UpdateDocumentMetadata(null,
                    new UpdateMetaDataOperationInfo(() => UpdateDocumentNameIfNeeded(saveModel), Resources.FailedToUpdateDocumentNamePart),
                    new UpdateMetaDataOperationInfo(() => UpdateVersionInfoIfNeeded(saveModel, saveModel.SelectedItemModel.Id, saveModel.SelectedItemModel.Version), Resources.FailedToUpdateVersionInfoPart),
                    new UpdateMetaDataOperationInfo(() => UpdateProfileIfNeeded(saveModel), Resources.FailedToUpdateProfileAttributesPart),
                    new UpdateMetaDataOperationInfo(() => UpdatePermissionsIfNeeded(saveModel), Resources.FailedToUpdateSecurityDataPart))
                .ContinueWith(() => GetOverwriteOtherDocCommands(echo, saveModel));

                if (updateMetaDataOperationsResult.IsSuccessful)
                {
                    return updateMetaDataOperationsResult;
                }
               
                // The failed metadata result is converted so the shared check-in path below
                // returns its status and message.
                checkoutResult = updateMetaDataOperationsResult.ToEmptyResult<bool>();
            }

            // Reached after a failed checkout call or a failed metadata update; the selected
            // version is checked in before the failure is returned.
            checkoutManager.Checkin(saveModel.SelectedItemModel.Id, saveModel.SelectedItemModel.Version, userAdapter.GetCurrentUserId().ToResultOrException(), true);
            return checkoutResult.ToEmptyResult<BaseAfterSaveCommand>();
        }

        /// <summary>
        /// Runs updates in order until the first failure; that update and every later one are
        /// listed by label in the failure message, and the rollback action runs once.
        /// </summary>
        private OperationResult UpdateDocumentMetadata(Action updateFailedAction, params UpdateMetaDataOperationInfo[] updateOperations)
        {
            // Holds labels of failed and skipped updates; once it is non-empty, later operations
            // are not run.
            var updateFields = new List<string>();
            foreach (var updateMetaDataOperation in updateOperations)
            {
                if (!updateFields.Any())
                {
                    try
                    {
                        // A false IsSuccessful and a thrown exception are treated the same, except
                        // that the exception is also logged.
                        if (!updateMetaDataOperation.UpdateOperation().IsSuccessful)
                        {
                            updateFields.Add(updateMetaDataOperation.UpdateField);
                        }
                    }
                    catch (Exception ex)
                    {
                        exceptionLogger.Log(ex);
                        updateFields.Add(updateMetaDataOperation.UpdateField);
                    }

                }
                else
                {
                    // Example: updates A, B, C where B fails gives message
                    // "FailedToUpdateMetadataMessage B, C"; C is never run.
                    updateFields.Add(updateMetaDataOperation.UpdateField);
                }
            }

            if (updateFields.Any())
            {
                try
                {
                    // Rollback exceptions are logged and swallowed, so the failed result is still
                    // returned; a null action is skipped.
                    updateFailedAction?.Invoke();
                }
                catch (Exception ex)
                { 
                    exceptionLogger.Log(ex);
                }
                return new OperationResult
                {
                    Status = OperationStatus.Failed,
                    StatusMessage = Resources.FailedToUpdateMetadataMessage + " " + string.Join(", ", updateFields)
                };
            }

            return OperationResult.Successful();
        }

        /// <summary>
        /// Sets profile attributes on the server and in the local record, then refreshes the
        /// content-server flag.
        /// </summary>
        private OperationResult UpdateProfileIfNeeded(SaveModel saveModel, bool forceUpdate = false)
        {
            var docId = saveModel.SelectedItemModel.Id;
            // True when attributes are null, empty, or none was changed by the user.
            var attributesEmpty = !(saveModel.ProfileAttributes?.Any(attr => attr.IsInitialValueChangedByUser) ?? false);
            var profileAttributesChanged = !attributesEmpty;
            // New versions update the profile only when ForceShowProfileAttributes is set; then a
            // change, forceUpdate or ForceInitialAttributesProfiling triggers the update.
            if (!saveModel.IsNewVersion || saveModel.ForceShowProfileAttributes)
            {
                if (profileAttributesChanged || forceUpdate || saveModel.ForceInitialAttributesProfiling)
                {
                    return documentsAdapter
                           .SetDocumentProfile(docId, saveModel.ProfileAttributes, saveModel.AllowClosedAttributes)
                           .ContinueWith(() => dataAdapter.UpdateProfileAttributes(docId, saveModel.ProfileAttributes))
                           .ContinueWith(updateProfileResult =>
                           {
                               // The refresh runs after the profile update and never changes the
                               // returned result.
                               UpdateContentServerSupportedSafe(docId);
                               return updateProfileResult;
                           });
                }
            }

            return OperationResult.Successful();
        }

        /// <summary>
        /// Re-reads the content-support attribute for the document and stores it locally; any
        /// exception is logged and ignored.
        /// </summary>
        private void UpdateContentServerSupportedSafe(string docId)
        {
            try
            {
                // Only the ContentSupport optional attribute is requested; a null info skips the
                // local update.
                var info = documentsAdapter.GetDocumentInfo(docId, null, true, null, false, true, new List<OptionalAttributes> { OptionalAttributes.ContentSupport }, false, false).ToResult<DocumentInfo>();
                if (info != null)
                {
                    dataAdapter.UpdateContentServerSupported(info);
                }
            }
            catch (Exception ex)
            {
                exceptionLogger.Log(ex);
            }
        }

        /// <summary>
        /// Permissions are never changed for new versions, and an empty or null permission list
        /// means no change.
        /// </summary>
        private OperationResult UpdatePermissionsIfNeeded(SaveModel saveModel)
        {
            if (!saveModel.IsNewVersion)
            {
                if (saveModel.Permissions?.Any() == true)
                {
                    return UpdateDocumentPermissions(saveModel.SelectedItemModel.Id, saveModel.Permissions, saveModel.FreezeAcl);
                }
            }

            return OperationResult.Successful();
        }

        /// <summary>
        /// Calls the server only when a version name or description has non-whitespace text; both
        /// are sent even if one is empty.
        /// </summary>
        private OperationResult UpdateVersionInfoIfNeeded(SaveModel saveModel, string documentId, int documentVersion)
        {
            if (!string.IsNullOrWhiteSpace(saveModel.VersionName) || !string.IsNullOrWhiteSpace(saveModel.VersionDescription))
            {
                return documentsAdapter.UpdateVersionInfo(documentId, documentVersion, saveModel.VersionDescription, saveModel.VersionName);
            }
            else
            {
                return OperationResult.Successful();
            }
        }

        /// <summary>
        /// Renames only when the file name differs from the original by ordinal, case-sensitive
        /// comparison; for example "report" versus "Report" triggers a rename.
        /// </summary>
        private OperationResult UpdateDocumentNameIfNeeded(SaveModel saveModel)
        {
            if (!string.Equals(saveModel.OriginalDocumentName, saveModel.FileName))
            {
                return documentsAdapter
                    .RenameDocument(saveModel.SelectedItemModel.Id, saveModel.FileName)
                    .ContinueWith(renamedDocumentInfo =>
                    {
                        // The renamed info from the server updates document statuses and the local
                        // echo name, so all three agree.
                        documentStatusesAdapter.RenameDocument(renamedDocumentInfo);
                        dataAdapter.UpdateDocumentName(saveModel.SelectedItemModel.Id, renamedDocumentInfo.FileName);
                        return OperationResult.Successful();
                    });
            }
            else
            {
                return OperationResult.Successful();
            }
        }

        /// <summary>
        /// New documents: not added to recently edited, no unofficial notice, official flag not set
        /// on upload, and read-only documents may be stamped.
        /// </summary>
        private BaseAfterSaveCommand GetNewDocumentCommands(DocumentEchoInfo echoInfo, SaveModel saveModel)
        {  
            return UpdateAllRenviDexInfoCommands(echoInfo, saveModel, false, false, false, true);
        }

        /// <summary>
        /// Overwrites of another document use the model's AddToRecent, defaulting to true, and keep
        /// the other defaults.
        /// </summary>
        private BaseAfterSaveCommand GetOverwriteOtherDocCommands(DocumentEchoInfo echoInfo, SaveModel saveModel)
        {  
            return UpdateAllRenviDexInfoCommands(echoInfo, saveModel, saveModel.AddToRecent.GetValueOrDefault(true));
        }

        /// <summary>
        /// New versions set official on upload only when MarkVersionAsOfficialOnUpload and the
        /// official-version request are both true.
        /// </summary>
        private BaseAfterSaveCommand GetNewRenviDexVersionCommands(DocumentEchoInfo echoInfo, SaveModel saveModel, bool anotherUserHasUpdatedDocument)
        {
            return UpdateAllRenviDexInfoCommands(echoInfo, saveModel, false, anotherUserHasUpdatedDocument, MarkVersionAsOfficialOnUpload && saveModel.IsOfficialVersion, true);
        }

        /// <summary>
        /// A DoNotOverwrite answer always gives false; Undefined or SaveAsNew give true; any other
        /// answer gives true only for a new version, new document, new copy or missing echo info.
        /// </summary>
        private bool CheckIfDocumentShouldBeDeletedIfUploadFails(SaveModel saveModel)
        {
            var DELETE = saveModel.OverwriteConfirmationAnswer != OverwriteConfirmationResult.DoNotOverwrite 
                         && (saveModel.OverwriteConfirmationAnswer == OverwriteConfirmationResult.Undefined
                             || saveModel.OverwriteConfirmationAnswer == OverwriteConfirmationResult.SaveAsNew
                             || saveModel.IsNewVersion
                             || saveModel.IsNew
                             || saveModel.DocumentEchoInfo == null
                             || saveModel.IsNewCopy);
            return DELETE;
        }

        /// <summary>
        /// Builds the after-save chain for newly created or overwritten items and returns its first
        /// command.
        /// </summary>
        private BaseAfterSaveCommand UpdateAllRenviDexInfoCommands(DocumentEchoInfo echoInfo, SaveModel saveModel, bool addToRecentlyEdited, bool anotherUserHasUpdatedDocument = false, bool setIsOfficialOnUpload = false, bool forceUpdateReadOnlyDocument = false)
        {
            // Profile attributes from the model are set on the object Clone returns; the event,
            // stamp and macro commands get that object, while file names and ids come from
            // echoInfo.
            var docEchoInfoCopy = echoInfo.Clone();

            docEchoInfoCopy.NdDocumentEchoInfo.ProfileAttributes = 
                saveModel.ProfileAttributes.Select(x => x.FromProfileAttribute()).ToList();

            var comDocInfo = GetComDocumentInfo(docEchoInfoCopy);

            var savingCmd = new SavingEventCommand(docEchoInfoCopy, comDocInfo) { FullFileName = saveModel.InitialFileName };

            // Stamp location conflicts are checked only when an existing selected item is
            // overwritten, not for new documents or overwrite-as-new.
            var updateStampCmd = new UpdateStampCommand(docEchoInfoCopy)
            {
                ForceUpdateReadOnlyDocument = forceUpdateReadOnlyDocument,
                FullFileName = saveModel.InitialFileName,
                CheckStampLocationConflicts = saveModel.SelectedItemModel != null && !OverwriteIsNew(saveModel),
                IsOpeningMode = false
            };

            // The bookmark type is set only when bookmark creation is requested; otherwise it is
            // null.
            var saveAsDocCmd = new SaveAsDocumentCommand(saveModel.SelectedExtension)
            {
                InitialFileName = saveModel.InitialFileName,
                SaveFileName = echoInfo.LocalFileName,
                BookmarksType = saveModel.CreateBookmarks ? (BookmarksType?)saveModel.BookmarksType : null,
            };

            // The previous official version is passed only for an official new version that is not
            // set official on upload.
            var originalOfficialVersion = (int?)null;
            if (saveModel.IsNewVersion && saveModel.IsOfficialVersion && !setIsOfficialOnUpload)
            {
                originalOfficialVersion = saveModel.OriginalDocumentOfficialVersion;
            }

            // Without echo info, the original name is the initial file's name, for example
            // "C:\Temp\Report.docx" gives "Report.docx". The overwrite is logged only for a
            // DoNotOverwrite answer.
            var uploadDocCmd = new UploadDocumentCommand
            {
                LogOverwriteAction = saveModel.OverwriteConfirmationAnswer == OverwriteConfirmationResult.DoNotOverwrite,
                OriginalDocumentName = saveModel.DocumentEchoInfo?.NdDocumentEchoInfo?.FileName ?? Path.GetFileName(saveModel.InitialFileName),
                FullFileName = echoInfo.LocalFileName,
                AddToRecent = addToRecentlyEdited,
                PreviousOfficialVersion = originalOfficialVersion,
                DeleteIfFailed = CheckIfDocumentShouldBeDeletedIfUploadFails(saveModel),
                SetOfficial = setIsOfficialOnUpload
            };

            var updateTitleCmd = CreateUpdateTitleCommand(saveModel, echoInfo);

            var savedCmd = new SavedEventCommand(docEchoInfoCopy, comDocInfo) { FullFileName = echoInfo.LocalFileName };

            var macroCmd = new RunMacroCommand(docEchoInfoCopy);

            BaseAfterSaveCommand deleteCmd = null;
            // A new version rolls back by deleting that version; a new document by deleting the
            // document. An overwrite of an existing version leaves deleteCmd null.
            if (saveModel.IsNewVersion)
            {
                deleteCmd = new DeleteVersionCommand()
                {
                    Id = echoInfo.Id,
                    Version = echoInfo.Version,
                    LocalFileName = echoInfo.LocalFileName,
                    PreviousOfficialVersion = originalOfficialVersion
                };
            }
            else if (saveModel.SelectedItemModel == null || OverwriteIsNew(saveModel))
            {
                deleteCmd = new DeleteDocumentCommand() { Id = echoInfo.Id };
            }

            // Order: saving event, stamp, macro, save-as, title, upload, saved event. The first
            // four route failures to deleteCmd; title and upload get no OnFail here, and upload
            // carries its own DeleteIfFailed flag.
            savingCmd.OnSuccess = updateStampCmd;
            savingCmd.OnFail = deleteCmd;
            updateStampCmd.OnSuccess = macroCmd;
            updateStampCmd.OnFail = deleteCmd;
            macroCmd.OnSuccess = saveAsDocCmd;
            macroCmd.OnFail = deleteCmd;
            saveAsDocCmd.OnSuccess = updateTitleCmd;
            saveAsDocCmd.OnFail = deleteCmd;
            updateTitleCmd.OnSuccess = uploadDocCmd;
            uploadDocCmd.OnSuccess = savedCmd;
            // The unofficial-version notice follows the saved event only when another user had
            // updated the document.
            if (anotherUserHasUpdatedDocument)
            {
                savedCmd.OnSuccess = new ShowUnofficialCreatedCommand { FileName = Path.GetFileName(echoInfo.LocalFileName) };
            }

            return savingCmd;
        }

        /// <summary>
        /// Builds the chain for saving over the open document: saving event, stamp, save or
        /// save-as, title, upload, saved event, with no failure commands.
        /// </summary>
        private BaseAfterSaveCommand GetOverwriteCurrentDocCommands(SaveModel saveModel)
        {
            var echoInfo = saveModel.DocumentEchoInfo;
            var comDocumentInfo = GetComDocumentInfo(echoInfo);

            var savingCmd = new SavingEventCommand(echoInfo, comDocumentInfo)
            {
                FullFileName = saveModel.InitialFileName
            };

            var updateStampCmd = new UpdateStampCommand(echoInfo)
            {
                FullFileName = saveModel.InitialFileName,
                CheckStampLocationConflicts = true,
                IsOpeningMode = false
            };

            BaseAfterSaveCommand saveDocumentCmd;
            // Case-insensitive path comparison; different paths need save-as into the echo file,
            // for example "C:\Temp\a.docx" versus the cached copy, while "c:\a.docx" and
            // "C:\A.docx" give a plain save.
            if (!String.Equals(saveModel.InitialFileName, echoInfo.LocalFileName, StringComparison.OrdinalIgnoreCase))
            {
                saveDocumentCmd = new SaveAsDocumentCommand(saveModel.SelectedExtension)
                {
                    InitialFileName = saveModel.InitialFileName,
                    SaveFileName = echoInfo.LocalFileName,
                };
            }
            else
            {
                saveDocumentCmd = new SaveDocumentCommand()
                {
                    FullFileName = echoInfo.LocalFileName
                };
            }

            // For an official new version both the previous official version and SetOfficial are
            // set; otherwise neither is.
            var uploadDocCmd = new UploadDocumentCommand
            {
                FullFileName = echoInfo.LocalFileName,
                AddToRecent = saveModel.AddToRecent.GetValueOrDefault(true),
                PreviousOfficialVersion = saveModel.IsNewVersion && saveModel.IsOfficialVersion ? saveModel.OriginalDocumentOfficialVersion : (int?)null,
                DeleteIfFailed = CheckIfDocumentShouldBeDeletedIfUploadFails(saveModel),
                SetOfficial = saveModel.IsNewVersion && saveModel.IsOfficialVersion
            };

            var savedCmd = new SavedEventCommand(echoInfo, comDocumentInfo)
            {
                FullFileName = echoInfo.LocalFileName
            };

            var updateTitleCmd = CreateUpdateTitleCommand(saveModel, echoInfo);

            savingCmd.OnSuccess = updateStampCmd;
            updateStampCmd.OnSuccess = saveDocumentCmd;
            saveDocumentCmd.OnSuccess = updateTitleCmd;
            updateTitleCmd.OnSuccess = uploadDocCmd;
            uploadDocCmd.OnSuccess = savedCmd;

            return savingCmd;
        }

        /// <summary>
        /// DocumentName is null when the name is unchanged, and the new file name otherwise.
        /// </summary>
        private UpdateTitleCommand CreateUpdateTitleCommand(SaveModel saveModel, DocumentEchoInfo echoInfo)
        {
            return new UpdateTitleCommand(echoInfo)
            {
                DocumentName = !String.Equals(saveModel.OriginalDocumentName, saveModel.FileName) ? saveModel.FileName : null
            };
        }

        /// <summary>
        /// Builds a ComDocumentInfo initialised from the echo info through NullCheck, with null
        /// given as the fallback.
        /// </summary>
        private ComDocumentInfo GetComDocumentInfo(DocumentEchoInfo echoInfo)
        {
            return echoInfo.NullCheck(info =>
                                          {
                                              var comDocInfo = new ComDocumentInfo();
                                              comDocInfo.Initialize(info);
                                              return comDocInfo;
                                          }, null);
        }

        /// <summary>
        /// Undefined counts as SaveAsNew, so an unanswered overwrite prompt creates a new document.
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        private bool OverwriteIsNew(SaveModel saveModel)
        {
            return saveModel.OverwriteConfirmationAnswer == OverwriteConfirmationResult.Undefined
                || saveModel.OverwriteConfirmationAnswer == OverwriteConfirmationResult.SaveAsNew;
        }

        /// <summary>
        /// Pairs an update with the label shown in the failure message when it fails or is skipped.
        /// </summary>
        private class UpdateMetaDataOperationInfo
        {
            public UpdateMetaDataOperationInfo(Func<OperationResult> updateOperation, string updateField)
            {
                UpdateOperation = updateOperation;
                UpdateField = updateField;
            }

            public Func<OperationResult> UpdateOperation { get; private set; }

            public string UpdateField { get; private set; }
        }

        /// <summary>
        /// Returns null when no client id is set; callers use null to skip queuing extensibility
        /// tasks.
        /// </summary>
        private ClientContext TryInitializeClientContext(SaveModel saveModel)
        {
            ClientContext clientContext = null;
            if (!string.IsNullOrEmpty(saveModel.ClientId))
            {
                clientContext = new ClientContext { ClientId = saveModel.ClientId, ClientSecret = saveModel.ClientSecret };
                // The context is also stored in the logical call context under this key, so code
                // further along the same logical call flow can read it.
                CallContext.LogicalSetData("3dPartyClientId", clientContext);
            }

            return clientContext;
        }

        private bool ShouldAddDocumentToRecent(string extension)
        {
            // Any non-message extension always returns true; message extensions return true only
            // when AddEmailsToRecents is on.
            return emailFilingSettings.AddEmailsToRecents || !FileNameNormalization.IsMessageExtension(extension);
        }
    }
}
