/*
 * Wraps the REST API facade's V1 and V2 calls for a sync client. It covers browsing cabinets,
 * folders, workspaces and filters, reading synchronized container trees and change lists, and
 * creating, updating, deleting and downloading documents. Replica-scoped calls first fetch the
 * current sync replica through GetUserNdSyncReplica and return ErrorInvalidCredentials when there
 * is none. Several results then go through ContinueWith chains that normalize NetDocuments-style
 * paths and envelope ids, or fill in container subtrees the server left unloaded, fetching those
 * in parallel under a semaphore. File uploads go through a temp copy of the source file, and a
 * per-cabinet size check picks single-part, multipart or a too-big result.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using EnsureThat;
using ZentaNor.Client.Common.Contracts;
using ZentaNor.Client.Common.Contracts.Enums;
using ZentaNor.Client.Common.Contracts.Interfaces;
using ZentaNor.Client.Common.Contracts.Models;
using ZentaNor.Client.Common.Contracts.Models.Messages;
using ZentaNor.Client.Common.Contracts.netfx.System.Reactive;
using ZentaNor.Client.Common.Infrastructure;
using ZentaNor.Rest.Contracts.Controllers;
using ZentaNor.Rest.Contracts.Enums;
using ZentaNor.Rest.Contracts.Enums.V2;
using ZentaNor.Rest.Contracts.Models;
using ZentaNor.Rest.Contracts.Models.V1;
using ZentaNor.Rest.Contracts.Models.V2;
using ZentaNor.Rest.Infrastructure.Helpers;
using ZentaNor.Rest.V2.Parameters;
using ZentaNor.SyncClient.Common.DAL.Models;
using ZentaNor.SyncClient.Common.Helpers;
using ZentaNor.SyncClient.Common.Infrastructure.AbstractEntity;
using ZentaNor.SyncClient.Common.Infrastructure.ConcreteEntity;
using ZentaNor.SyncClient.Common.Infrastructure.Models;
using ZentaNor.SyncClient.Common.Infrastructure.NDSyncClientSynchronizer;
using ZentaNor.SyncClient.Common.Infrastructure.Syncing.Push.Models;
using ZentaNor.SyncClient.Common.Infrastructure.TempFile;
using ZentaNor.SyncClient.Common.DocumentUploader.Interfaces;
using IEnvironmentHelper = ZentaNor.SyncClient.Common.Infrastructure.AbstractEntity.IEnvironmentHelper;
using IFileInfoHelper = ZentaNor.SyncClient.Common.Infrastructure.AbstractEntity.IFileInfoHelper;
using NdContainerStatus = ZentaNor.Rest.Client.DTO.NdContainerStatus;
using NdContainerTreeItem = ZentaNor.Rest.Client.DTO.NdContainerTreeItem;
using NdRepositoryStatus = ZentaNor.Rest.Client.DTO.NdRepositoryStatus;
using NdUserInfo = ZentaNor.Rest.Client.DTO.NdUserInfo;

namespace ZentaNor.SyncClient.Common.Infrastructure.ConcreteEntity;

public class NdSyncClient : INdSyncClient
{
	/// <summary>
	/// Extension constants are compared without a leading dot against the lower-cased document
	/// extension in TranslateItemTypeFromExtension.
	/// </summary>
	private const string NdFolderExtension = "ndfld";

	private const string NdFilterExtension = "ndflt";

	private const string NdWorkspaceExtension = "ndws";

	private const string NdSavedSearchExtension = "ndsq";

	/// <summary>
	/// Unlike the type extensions above, this one includes the dot; NormalizeEnvelopeId uses it to
	/// find where an envelope id ends.
	/// </summary>
	private const string EnvelopeIdExtension = ".nev";

	private readonly IRestApiFacade restApiFacade;

	private readonly INdSyncReplicaManager ndSyncReplicaManager;

	private readonly IExceptionLogger exceptionLogger;

	private readonly IEventStream globalEvents;

	private readonly IPathNormalizer pathNormalizer;

	private readonly IEnvelopeIdToNdSyncContainerTypeConverter envelopeIdToNdSyncContainerTypeConverter;

	private readonly INdLinkProvider ndLinkProvider;

	private readonly IEnvironmentHelper environmentHelper;

	private readonly ITempFileProvider tempFileProvider;

	private readonly INDSyncClientLocker syncClientLocker;

	private readonly IRepositoryOptionsHelper repositoryOptionsHelper;

	private readonly IMultipartDocumentUploadHelper multipartDocumentUploadHelper;

	private readonly IFileInfoHelper fileInfoHelper;

	/// <summary>
	/// The method result cache is not stored in a field; only the logout subscription below
	/// captures it.
	/// </summary>
	public NdSyncClient(IRestApiFacade restApiFacade, INdSyncReplicaManager ndSyncReplicaManager, IExceptionLogger exceptionLogger, IEventStream globalEvents, IPathNormalizer pathNormalizer, IEnvelopeIdToNdSyncContainerTypeConverter envelopeIdToNdSyncContainerTypeConverter, INdLinkProvider ndLinkProvider, IEnvironmentHelper environmentHelper, ITempFileProvider tempFileProvider, INDSyncClientLocker syncClientLocker, IRepositoryOptionsHelper repositoryOptionsHelper, IMultipartDocumentUploadHelper multipartDocumentUploadHelper, IFileInfoHelper fileInfoHelper, IMethodResultCache restApiMethodResultCache)
	{
		this.restApiFacade = restApiFacade;
		this.ndSyncReplicaManager = ndSyncReplicaManager;
		this.exceptionLogger = exceptionLogger;
		this.globalEvents = globalEvents;
		this.pathNormalizer = pathNormalizer;
		this.envelopeIdToNdSyncContainerTypeConverter = envelopeIdToNdSyncContainerTypeConverter;
		this.ndLinkProvider = ndLinkProvider;
		this.environmentHelper = environmentHelper;
		this.tempFileProvider = tempFileProvider;
		this.syncClientLocker = syncClientLocker;
		this.repositoryOptionsHelper = repositoryOptionsHelper;
		this.multipartDocumentUploadHelper = multipartDocumentUploadHelper;
		this.fileInfoHelper = fileInfoHelper;
		// Clears the cached REST method results on each LogoutMessage, so results fetched for one
		// session are not served after logout; exceptionLogger is handed to the subscription.
		globalEvents.Of<LogoutMessage>().SubscribeSafe(delegate
		{
			restApiMethodResultCache.Clear();
		}, exceptionLogger);
	}

	public OperationResult<NdUserInfo> GetUserInfo(string id)
	{
		return restApiFacade.V1.User.GetUserInfo(id);
	}

	public OperationResult<NdCabinetInfo[]> GetUserCabinets()
	{
		return restApiFacade.V1.User.GetUserCabinets();
	}

	public OperationResult<NdList> GetCabinetFolders(string parentCabinetId)
	{
		return restApiFacade.V1.Cabinet.GetCabinetFolders(parentCabinetId);
	}

	public OperationResult<NdContentItemsListWithAttributes> GetCabinetCollaborationSpaces(string cabinetId)
	{
		return restApiFacade.V1.Search.SearchCabinetCollaborationSpaces(cabinetId);
	}

	public OperationResult<NdList> GetFolderContent(string parentFolderId, bool foldersOnly, string documentTypeFilter)
	{
		// The folder listing arrives as items with attributes and is reduced to an NdList by
		// GetNdList, which keeps only each item's standard attributes.
		return restApiFacade.V1.Folder.GetFolderContent(parentFolderId, foldersOnly, documentTypeFilter, null).ContinueWith((NdContentItemsListWithAttributes result) => GetNdList(result));
	}

	public OperationResult<NdList> GetUserRecentWorkspaces(string cabinetId)
	{
		return restApiFacade.V1.User.GetUserRecentWorkspaces(cabinetId);
	}

	public OperationResult<NdList> GetUserFavoriteWorkspaces(string cabinetId)
	{
		return restApiFacade.V1.User.GetUserFavoriteWorkspaces(cabinetId);
	}

	public OperationResult<NdList> GetWorkspaceContent(string workspaceId)
	{
		return restApiFacade.V1.Workspace.GetWorkspaceContent(workspaceId);
	}

	public OperationResult<NdList> GetFilterContent(string filterId, bool foldersOnly, string documentTypeFilter)
	{
		return restApiFacade.V1.Filter.GetFilterContent(filterId, foldersOnly, documentTypeFilter, null, null).ContinueWith((NdContentItemsListWithAttributes result) => GetNdList(result));
	}

	public OperationResult<ListViewResponse> GetContainerSummaryContainers(string containerId)
	{
		// Takes the lock object the locker returns for this container id; GetContainerTree,
		// GetContainerSynchronizedDocuments, GetChangeList and RenameItem lock the same way, so
		// calls that receive the same object run one at a time.
		lock (syncClientLocker.GetLockObject(containerId))
		{
			// Builds a new select list filled from the default document list attributes rather
			// than passing the shared default collection itself.
			List<OptionalAttributes> list = new List<OptionalAttributes>();
			list.AddRange(SelectParameter.DefaultDocumentListAttributes);
			return restApiFacade.V2.Container.GetContainerSummaryContainers(containerId, new ListViewRequest(), list);
		}
	}

	/// <summary>
	/// Returns the current replica or null; on null it also pushes an UnauthenticatedMessage on the
	/// global event stream, and each caller turns null into an ErrorInvalidCredentials result.
	/// </summary>
	private NdSyncReplicaInfo? GetUserNdSyncReplica()
	{
		NdSyncReplicaInfo? replica = ndSyncReplicaManager.GetReplica();
		if (replica == null)
		{
			globalEvents.Push(new UnauthenticatedMessage());
		}
		return replica;
	}

	public OperationResult<NdContainerTreeItem[]> GetSynchronizedContainersTrees()
	{
		NdSyncReplicaInfo? userNdSyncReplica = GetUserNdSyncReplica();
		if (userNdSyncReplica == null)
		{
			return new OperationResult<NdContainerTreeItem[]>
			{
				Status = OperationStatus.ErrorInvalidCredentials
			};
		}
		// Each stage receives the previous stage's result: the server trees, then the same trees
		// with unloaded subtrees fetched, then the same trees with normalized paths.
		return restApiFacade.V1.Sync.GetSynchronizedContainersTrees(userNdSyncReplica.ReplicaID)
			.ContinueWith(PopulateMissingSubContainers)
			.ContinueWith((NdContainerTreeItem[] ndContainersTrees) => NormalizeContainerTreesNdPaths(ndContainersTrees));
	}

	public OperationResult<NdContainerStatus[]> ConfirmContainerTree()
	{
		NdSyncReplicaInfo? userNdSyncReplica = GetUserNdSyncReplica();
		if (userNdSyncReplica == null)
		{
			return new OperationResult<NdContainerStatus[]>
			{
				Status = OperationStatus.ErrorInvalidCredentials
			};
		}
		return restApiFacade.V1.Sync.ConfirmContainerTree(userNdSyncReplica.ReplicaID);
	}

	public OperationResult<NdContainerTreeItem> GetContainerTree(string containerId)
	{
		NdSyncReplicaInfo? userNdSyncReplica = GetUserNdSyncReplica();
		if (userNdSyncReplica == null)
		{
			return new OperationResult<NdContainerTreeItem>
			{
				Status = OperationStatus.ErrorInvalidCredentials
			};
		}
		lock (syncClientLocker.GetLockObject(containerId))
		{
			// The lock is held for the whole chain, including any extra GetContainerTree requests
			// made while filling in unloaded subtrees.
			return restApiFacade.V1.Sync.GetContainerTree(userNdSyncReplica.ReplicaID, containerId).ContinueWith(PopulateMissingSubContainers)
				.ContinueWith((NdContainerTreeItem ndContainerTree) => NormalizeContainerTreeNdPath(ndContainerTree));
		}
	}

	public OperationResult<string[]> GetContainerSynchronizedDocuments(string containerId)
	{
		NdSyncReplicaInfo? userNdSyncReplica = GetUserNdSyncReplica();
		if (userNdSyncReplica == null)
		{
			return new OperationResult<string[]>
			{
				Status = OperationStatus.ErrorInvalidCredentials
			};
		}
		lock (syncClientLocker.GetLockObject(containerId))
		{
			// Only the synchronized document ids of the container state are returned, each passed
			// through NormalizeEnvelopeId.
			return restApiFacade.V1.Sync.GetSynchronizedContainerState(userNdSyncReplica.ReplicaID, containerId).ContinueWith((NdSyncedContainerState containerState) => (from id in containerState.SynchronizedDocumentsIds
				select NormalizeEnvelopeId(id)).ToArray());
		}
	}

	public OperationResult<NdChangeCommand[]> GetChangeList(string containerId, int serverAddCount = 0)
	{
		NdSyncReplicaInfo? userNdSyncReplica = GetUserNdSyncReplica();
		if (userNdSyncReplica == null)
		{
			return new OperationResult<NdChangeCommand[]>
			{
				Status = OperationStatus.ErrorInvalidCredentials
			};
		}
		lock (syncClientLocker.GetLockObject(containerId))
		{
			// Order matters: paths are normalized first, then blank parent ids are set to
			// containerId, and only then are ids normalized, so the filled-in parent ids are
			// normalized too.
			return restApiFacade.V1.Sync.GetChangeList(userNdSyncReplica.ReplicaID, containerId, serverAddCount, null).ContinueWith((NdChangeCommand[] ndChangeCommands) => NormalizeChangeCommandsNdPaths(ndChangeCommands)).ContinueWith((NdChangeCommand[] ndChangeCommands) => PopulateMissingParentContainerIds(ndChangeCommands, containerId))
				.ContinueWith(NormalizeEnvelopeIds);
		}
	}

	/// <summary>
	/// Rewrites ItemId and ParentContainerId on each command in place and wraps the same array in a
	/// successful result.
	/// </summary>
	private OperationResult<NdChangeCommand[]> NormalizeEnvelopeIds(NdChangeCommand[] ndChangeCommands)
	{
		NdChangeCommand[] array = ndChangeCommands;
		foreach (NdChangeCommand dradaZoChangeCommand in array)
		{
			dradaZoChangeCommand.ItemId = NormalizeEnvelopeId(dradaZoChangeCommand.ItemId);
			dradaZoChangeCommand.ParentContainerId = NormalizeEnvelopeId(dradaZoChangeCommand.ParentContainerId);
		}
		return OperationResult.Successful(ndChangeCommands);
	}

	/// <summary>
	/// A null array passes through unchanged; otherwise commands whose ParentContainerId is null or
	/// whitespace get the requested container's id.
	/// </summary>
	private NdChangeCommand[] PopulateMissingParentContainerIds(NdChangeCommand[]? containerNdChangeCommands, string parentContainerEnvelopeId)
	{
		if (containerNdChangeCommands == null)
		{
			return containerNdChangeCommands;
		}
		// The filtered array holds the same command objects as the input, so the assignments below
		// show up in the array that is returned.
		NdChangeCommand[] array = containerNdChangeCommands.Where((NdChangeCommand ndChangeCommand) => string.IsNullOrWhiteSpace(ndChangeCommand.ParentContainerId)).ToArray();
		for (int i = 0; i < array.Length; i++)
		{
			array[i].ParentContainerId = parentContainerEnvelopeId;
		}
		return containerNdChangeCommands;
	}

	public OperationResult ConfirmChangeList(string containerID)
	{
		NdSyncReplicaInfo? userNdSyncReplica = GetUserNdSyncReplica();
		if (userNdSyncReplica == null)
		{
			return new OperationResult<NdChangeCommand[]>
			{
				Status = OperationStatus.ErrorInvalidCredentials
			};
		}
		return restApiFacade.V1.Sync.ConfirmChangeList(userNdSyncReplica.ReplicaID, containerID);
	}

	/// <summary>
	/// A missing replica wins over a bad id: with no replica and a blank id the status is
	/// ErrorInvalidCredentials, and ErrorArgumentInvalid is returned only when a replica exists.
	/// </summary>
	public OperationResult<ITempFile> DownloadDocument(string id)
	{
		NdSyncReplicaInfo? userNdSyncReplica = GetUserNdSyncReplica();
		if (userNdSyncReplica == null || string.IsNullOrWhiteSpace(id))
		{
			return new OperationResult<ITempFile>
			{
				Status = ((userNdSyncReplica != null) ? OperationStatus.ErrorArgumentInvalid : OperationStatus.ErrorInvalidCredentials)
			};
		}
		// The stream is disposed when the method returns, but the temp file is not; it goes back
		// to the caller inside the result.
		ITempFile tempFile = tempFileProvider.GetTempFile();
		using Stream stream = tempFile.Open(FileAccess.ReadWrite);
		return restApiFacade.V1.Document.ReadDocument(id, stream, false, false).WithResult(tempFile);
	}

	/// <summary>
	/// Returns null both when the call has no result and when it throws; the exception is logged
	/// first.
	/// </summary>
	public List<string?>? GetSynchronizedContainers()
	{
		try
		{
			OperationResult<string[]> operationResult = restApiFacade.V1.Sync.GetTopSynchronizedContainers();
			if (!operationResult.HasResult)
			{
				return null;
			}
			// Each id loses every backslash and has each slash turned into a colon, so "a\b/c"
			// becomes "ab:c".
			return operationResult.Result.Select((string containerId) => containerId.Replace("\\", string.Empty).Replace("/", ":")).ToList();
		}
		catch (Exception ex)
		{
			exceptionLogger.Log(ex);
			return null;
		}
	}

	/// <summary>
	/// Only the id is checked here; there is no replica lookup before the request.
	/// </summary>
	public OperationResult AddContainerToSynchronization(string containerID)
	{
		if (string.IsNullOrWhiteSpace(containerID))
		{
			return new OperationResult
			{
				Status = OperationStatus.ErrorArgumentInvalid
			};
		}
		return restApiFacade.V1.Sync.AddContainerToSynchronization(containerID);
	}

	public OperationResult RemoveContainerFromSynchronization(string containerID)
	{
		if (string.IsNullOrWhiteSpace(containerID))
		{
			return new OperationResult
			{
				Status = OperationStatus.ErrorArgumentInvalid
			};
		}
		return restApiFacade.V1.Sync.RemoveContainerFromSynchronization(containerID);
	}

	public OperationResult<AlterSyncListResult> AddDocumentsToContainerSyncList(string containerId, params string[] documentsIds)
	{
		// The lambda captures containerId; AlterContainerSyncList supplies the replica id and the
		// joined document ids.
		Func<string, string, OperationResult<AlterSyncListResult>> alterSyncListFunc = (string replicaId, string commaSeparatedDocumentsIds) => restApiFacade.V1.Sync.AddDocumentsToSynchronization(replicaId, containerId, commaSeparatedDocumentsIds);
		return AlterContainerSyncList(alterSyncListFunc, documentsIds);
	}

	public OperationResult<AlterSyncListResult> RemoveDocumentsFromContainerSyncList(string containerId, params string[] documentsIds)
	{
		Func<string, string, OperationResult<AlterSyncListResult>> alterSyncListFunc = (string replicaId, string commaSeparatedDocumentsIds) => restApiFacade.V1.Sync.RemoveDocumentsFromSynchronization(replicaId, containerId, commaSeparatedDocumentsIds);
		return AlterContainerSyncList(alterSyncListFunc, documentsIds);
	}

	private OperationResult<AlterSyncListResult> AlterContainerSyncList(Func<string, string, OperationResult<AlterSyncListResult>> alterSyncListFunc, params string[] documentsIds)
	{
		NdSyncReplicaInfo? userNdSyncReplica = GetUserNdSyncReplica();
		if (userNdSyncReplica == null)
		{
			return new OperationResult<AlterSyncListResult>
			{
				Status = OperationStatus.ErrorInvalidCredentials
			};
		}
		// Ids are joined with commas, so ["1", "2"] is sent as "1,2" and an empty array as an
		// empty string.
		string commaSeparatedDocumentsIds = string.Join(",", documentsIds);
		// This resolves to the AlterSyncListResult overload of NormalizeEnvelopeIds, not the
		// change-command one.
		return alterSyncListFunc(userNdSyncReplica.ReplicaID, commaSeparatedDocumentsIds).ContinueWith(NormalizeEnvelopeIds);
	}

	private OperationResult<AlterSyncListResult> NormalizeEnvelopeIds(AlterSyncListResult alterSyncListResult)
	{
		// The null-conditional operator leaves a null id list null instead of replacing it with an
		// empty array.
		alterSyncListResult.AddedDocumentsIds = alterSyncListResult.AddedDocumentsIds?.Select(NormalizeEnvelopeId).ToArray();
		alterSyncListResult.RemovedDocumentsIds = alterSyncListResult.RemovedDocumentsIds?.Select(NormalizeEnvelopeId).ToArray();
		return OperationResult.Successful(alterSyncListResult);
	}

	public OperationResult<NdList> GetUserRecentlyAccessedDocuments(string documentTypeFilter)
	{
		return restApiFacade.V1.User.GetUserRecentlyAccessedDocuments(documentTypeFilter, null, false).ContinueWith((NdContentItemsListWithAttributes result) => GetNdList(result));
	}

	public OperationResult<NdList[]> GetUserHomePage(string documentTypeFilter)
	{
		// Each list of the home page is reduced separately, keeping the order the server returned.
		return restApiFacade.V1.User.GetUserHomePage(documentTypeFilter, false).ContinueWith((NdContentItemsListWithAttributes[] result) => (from ndContentItemsListWithAttributes in result
			select GetNdList(ndContentItemsListWithAttributes)).ToArray());
	}

	public OperationResult<NdDocumentInformation> GetDocumentInfo(string id, bool useLongName = false)
	{
		// Hold information and version history are not requested; only the long-name choice is
		// passed through.
		return restApiFacade.V1.Document.GetDocumentInfo(id, getHold: false, default(CancellationToken), getVersions: false, useLongName);
	}

	public OperationResult<NdDocumentInformation> CreateFolder(string folderName, string directoryId, string cabinetId)
	{
		NdSyncReplicaInfo? userNdSyncReplica = GetUserNdSyncReplica();
		if (userNdSyncReplica == null)
		{
			return new OperationResult<NdDocumentInformation>
			{
				Status = OperationStatus.ErrorInvalidCredentials
			};
		}
		return restApiFacade.V1.Folder.CreateFolder(folderName, directoryId, cabinetId, userNdSyncReplica.ReplicaID);
	}

	/// <summary>
	/// Uploads a local file as a new document under parentDirectoryId after the replica check.
	/// </summary>
	public DocumentUploadResult<NdDocumentInformation?> CreateDocument(string parentDirectoryId, string fileFullPath, DateTime fileCreatedDateUtc, DateTime fileModifiedDateUtc, bool addToRecent, string cabinetId, CancellationToken cancellationToken = default(CancellationToken))
	{
		NdSyncReplicaInfo? replica = GetUserNdSyncReplica();
		if (replica == null)
		{
			return new DocumentUploadResult<NdDocumentInformation?>
			{
				Status = OperationStatus.ErrorInvalidCredentials
			};
		}
		// The size is read from the original file before the temp copy is made, and only this
		// value feeds the cabinet size check.
		long fileSize = fileInfoHelper.GetFileSize(fileFullPath);
		return UploadDocumentContentFromDocumentCopy(fileFullPath, delegate(ITempFile documentTempCopy)
		{
			// The cabinet's size rule chooses the route: V1Upload sends one request,
			// MultipartUpload goes through the multipart helper, TooBig returns a prohibited
			// result without any upload, and any other value throws ArgumentOutOfRangeException.
			UploadSizeValidationResult uploadSizeValidationResult = repositoryOptionsHelper.CheckUploadAllowedByCabinet(cabinetId, fileSize);
			return uploadSizeValidationResult switch
			{
				UploadSizeValidationResult.V1Upload => new DocumentUploadResult<NdDocumentInformation>(restApiFacade.V1.Document.UploadDocument(parentDirectoryId, replica.ReplicaID, documentTempCopy.FullPath, fileInfoHelper.GetFileName(fileFullPath), addToRecent, fileCreatedDateUtc, fileModifiedDateUtc), DocumentUploadMethod.SinglePartUpload), 
				UploadSizeValidationResult.MultipartUpload => new DocumentUploadResult<NdDocumentInformation>(multipartDocumentUploadHelper.CreateAndUploadNewDocument(parentDirectoryId, replica.ReplicaID, documentTempCopy, fileInfoHelper.GetFileName(fileFullPath), addToRecent, fileCreatedDateUtc, fileModifiedDateUtc, cancellationToken), DocumentUploadMethod.MultipartUpload), 
				UploadSizeValidationResult.TooBig => CreateFileTooBigResult<NdDocumentInformation>(), 
				_ => throw new ArgumentOutOfRangeException(), 
			};
		});
	}

	/// <summary>
	/// Encodes the text data as UTF-8 into a memory stream and uploads it with no attributes;
	/// unlike the file overload, no replica is looked up.
	/// </summary>
	public OperationResult<NdDocumentInformation> CreateDocument(string parentDirectoryId, bool isCabinetDestination, string fileName, string data, ICollection<NdDocumentPermission>? permissions = null, bool addToRecent = true, bool checkOut = false)
	{
		using MemoryStream dataStream = new MemoryStream(Encoding.UTF8.GetBytes(data));
		return restApiFacade.V1.Document.UploadDocument(parentDirectoryId, isCabinetDestination, fileName, dataStream, Enumerable.Empty<NdDocumentAttribute>(), permissions, addToRecent, checkOut);
	}

	public OperationResult<NdDocumentStat> CreateNewVersionOfDocument(string id, string fileFullPath, bool isOfficial, string cabinetId, CancellationToken cancellationToken = default(CancellationToken))
	{
		// The extension and size come from the original path; the temp copy is used only as the
		// content source. No replica check is made for new versions.
		string documentExtensionWithoutDot = environmentHelper.GetFileExtensionWithoutLeadingDot(fileFullPath);
		long fileSize = fileInfoHelper.GetFileSize(fileFullPath);
		return UploadDocumentContentFromDocumentCopy(fileFullPath, delegate(ITempFile documentTempCopy)
		{
			UploadSizeValidationResult uploadSizeValidationResult = repositoryOptionsHelper.CheckUploadAllowedByCabinet(cabinetId, fileSize);
			OperationResult<NdDocumentStat> result = uploadSizeValidationResult switch
			{
				UploadSizeValidationResult.V1Upload => restApiFacade.V1.Document.UploadDocumentVersion(id, documentTempCopy.FullPath, documentExtensionWithoutDot, isOfficial), 
				UploadSizeValidationResult.MultipartUpload => multipartDocumentUploadHelper.UploadNewVersion(id, documentTempCopy, documentExtensionWithoutDot, isOfficial, cancellationToken), 
				UploadSizeValidationResult.TooBig => CreateFileTooBigResult<NdDocumentStat>(), 
				_ => throw new ArgumentOutOfRangeException(), 
			};
			return result;
		});
	}

	public OperationResult<NdDocumentStat> CreateDocumentVersionFromOfficialVersion(string id, string versionExtension, bool isOfficial, bool checkOut)
	{
		// Creates the version on the server from the official version; addToRecent and
		// isSubVersion are fixed to false.
		return restApiFacade.V1.Document.CreateDocumentVersionFromOfficialVersion(id, versionExtension, string.Empty, string.Empty, isOfficial, isSubVersion: false, addToRecent: false, CheckOutState.None, checkOut);
	}

	public OperationResult DeleteItem(string id, bool isDocument, bool isForceDelete)
	{
		NdSyncReplicaInfo? userNdSyncReplica = GetUserNdSyncReplica();
		if (userNdSyncReplica == null)
		{
			return new OperationResult
			{
				Status = OperationStatus.ErrorInvalidCredentials
			};
		}
		// isDocument picks the endpoint: false deletes a folder, true deletes a document, both
		// with the replica id and the force flag.
		if (!isDocument)
		{
			return restApiFacade.V1.Folder.DeleteFolder(id, userNdSyncReplica.ReplicaID, isForceDelete);
		}
		return restApiFacade.V1.Document.DeleteDocument(id, userNdSyncReplica.ReplicaID, isForceDelete);
	}

	public OperationResult<NdDocumentStat> RenameItem(string id, string newName, bool isDocument)
	{
		// Rename holds the same per-id lock as the container reads, and it makes no replica check.
		lock (syncClientLocker.GetLockObject(id))
		{
			return isDocument ? restApiFacade.V1.Document.RenameDocument(id, newName) : restApiFacade.V1.Folder.RenameFolder(id, newName);
		}
	}

	public DocumentUploadResult<NdDocumentStat?> UpdateDocument(string id, string fileFullPath, CheckOutState checkOutRequired, DateTime documentModifiedDateUtc, string cabinetId, CancellationToken cancellationToken = default(CancellationToken))
	{
		NdSyncReplicaInfo? replica = GetUserNdSyncReplica();
		if (replica == null)
		{
			return new DocumentUploadResult<NdDocumentStat?>
			{
				Status = OperationStatus.ErrorInvalidCredentials
			};
		}
		// As in CreateDocument, the size check uses the original file's size while the upload
		// reads the temp copy.
		long fileSize = fileInfoHelper.GetFileSize(fileFullPath);
		return UploadDocumentContentFromDocumentCopy(fileFullPath, delegate(ITempFile documentTempCopy)
		{
			UploadSizeValidationResult uploadSizeValidationResult = repositoryOptionsHelper.CheckUploadAllowedByCabinet(cabinetId, fileSize);
			// Single-part updates go through the V1 UpdateDocument call with checkOutRequired;
			// multipart updates upload an official version with the replica id and modified date.
			return uploadSizeValidationResult switch
			{
				UploadSizeValidationResult.V1Upload => new DocumentUploadResult<NdDocumentStat>(restApiFacade.V1.Document.UpdateDocument(id, replica.ReplicaID, documentTempCopy.FullPath, checkOutRequired, documentModifiedDateUtc), DocumentUploadMethod.SinglePartUpload), 
				UploadSizeValidationResult.MultipartUpload => new DocumentUploadResult<NdDocumentStat>(multipartDocumentUploadHelper.UploadOfficialVersion(id, replica.ReplicaID, documentTempCopy, documentModifiedDateUtc, cancellationToken), DocumentUploadMethod.MultipartUpload), 
				UploadSizeValidationResult.TooBig => CreateFileTooBigResult<NdDocumentStat>(), 
				_ => throw new ArgumentOutOfRangeException(), 
			};
		});
	}

	public DocumentUploadResult<NdDocumentStat?> UpdateDocumentVersion(string id, int versionNumber, string fileFullPath, DateTime modifiedDateUtc, string cabinetId, CancellationToken cancellationToken = default(CancellationToken))
	{
		NdSyncReplicaInfo? replica = GetUserNdSyncReplica();
		if (replica == null)
		{
			return new DocumentUploadResult<NdDocumentStat?>
			{
				Status = OperationStatus.ErrorInvalidCredentials
			};
		}
		// Same routing as UpdateDocument, but aimed at a numbered version; both routes pass
		// versionNumber and the replica id.
		long fileSize = fileInfoHelper.GetFileSize(fileFullPath);
		return UploadDocumentContentFromDocumentCopy(fileFullPath, delegate(ITempFile documentTempCopy)
		{
			UploadSizeValidationResult uploadSizeValidationResult = repositoryOptionsHelper.CheckUploadAllowedByCabinet(cabinetId, fileSize);
			return uploadSizeValidationResult switch
			{
				UploadSizeValidationResult.V1Upload => new DocumentUploadResult<NdDocumentStat>(restApiFacade.V1.Document.UpdateDocumentVersion(id, versionNumber, replica.ReplicaID, documentTempCopy.FullPath, modifiedDateUtc), DocumentUploadMethod.SinglePartUpload), 
				UploadSizeValidationResult.MultipartUpload => new DocumentUploadResult<NdDocumentStat>(multipartDocumentUploadHelper.UploadVersion(id, versionNumber, replica.ReplicaID, documentTempCopy, modifiedDateUtc, cancellationToken), DocumentUploadMethod.MultipartUpload), 
				UploadSizeValidationResult.TooBig => CreateFileTooBigResult<NdDocumentStat>(), 
				_ => throw new ArgumentOutOfRangeException(), 
			};
		});
	}

	public OperationResult<NdDocumentStat> Checkout(string id, bool addToRecent)
	{
		return restApiFacade.V1.Document.Checkout(id, addToRecent);
	}

	public OperationResult Checkin(string id)
	{
		return restApiFacade.V1.Document.Checkin(id);
	}

	public OperationResult<NdRepositoryStatus[]> GetRepositoriesStatus()
	{
		NdSyncReplicaInfo? userNdSyncReplica = GetUserNdSyncReplica();
		if (userNdSyncReplica == null)
		{
			return new OperationResult<NdRepositoryStatus[]>
			{
				Status = OperationStatus.ErrorInvalidCredentials
			};
		}
		return restApiFacade.V1.Sync.GetRepositoriesStatus(userNdSyncReplica.ReplicaID);
	}

	public OperationResult<ListViewResponse> UpdateContainerInfo(string containerId, string name, string? description = null, string? orderBy = null, IList<OptionalAttributes>? select = null, ContainerOptions option = ContainerOptions.None)
	{
		return restApiFacade.V2.Container.UpdateContainerInfo(containerId, name, description, orderBy, select, option);
	}

	public OperationResult<StorageItemInfo> GetContainerInfo(string envelopeId, bool useLongName = false)
	{
		// The envelope id's container type picks the info call; Folder and Workspace are matched
		// explicitly, and every other type is read as a filter.
		OperationResult<NdDocumentInformation> operationResult = envelopeIdToNdSyncContainerTypeConverter.GetNdSyncContainerType(envelopeId) switch
		{
			NdSyncContainerType.Folder => restApiFacade.V1.Folder.GetFolderInfo(envelopeId, default(CancellationToken), useLongName), 
			NdSyncContainerType.Workspace => restApiFacade.V1.Workspace.GetWorkspaceInfo(envelopeId), 
			_ => restApiFacade.V1.Filter.GetFilterInfo(envelopeId), 
		};
		// Only the document stat part (DocInfo) of the information is turned into a
		// StorageItemInfo.
		return operationResult.ContinueWith((NdDocumentInformation item) => CreateStorageItemInfo(item.DocInfo));
	}

	public OperationResult<NdDocumentInformation> GetWorkspaceInfo(string envelopeId)
	{
		return restApiFacade.V1.Workspace.GetWorkspaceInfo(envelopeId);
	}

	public StorageItemInfo CreateStorageItemInfo(NdDocumentStat documentStat)
	{
		StorageItemInfo storageItemInfo = new StorageItemInfo();
		FillStorageItemInfoFrom(documentStat, storageItemInfo);
		return storageItemInfo;
	}

	public OperationResult<CommandResponse> PostCommands(CommandRequest сommandRequest)
	{
		return restApiFacade.V2.Command.PostCommands(сommandRequest);
	}

	/// <summary>
	/// The delegate receives the temp file obtained for fileFullPath, and that temp file is
	/// disposed as soon as the delegate returns, so the upload must finish inside the delegate.
	/// </summary>
	private T UploadDocumentContentFromDocumentCopy<T>(string fileFullPath, Func<ITempFile, T> uploadDocumentContentFunc)
	{
		using ITempFile documentTempCopy = tempFileProvider.GetTempFileWithContent(fileFullPath);
		return uploadDocumentContentFunc(documentTempCopy);
	}

	/// <summary>
	/// Items with a non-null Status get an empty SubContainers list and are not expanded; only
	/// items with a null Status are searched for nodes whose subtree was not loaded.
	/// </summary>
	private OperationResult<NdContainerTreeItem[]> PopulateMissingSubContainers(NdContainerTreeItem[]? containerTreeItems)
	{
		foreach (NdContainerTreeItem item in containerTreeItems.Where((NdContainerTreeItem item) => item.Status != null))
		{
			item.SubContainers = new List<NdContainerTreeItem>();
		}
		List<NdContainerTreeItem> containersWithMissingSubContainers = (from item in containerTreeItems.Where((NdContainerTreeItem item) => item.Status == null)
			from ndContainerWithMissingSubContainers in GetContainersWithMissingSubContainers(item)
			select ndContainerWithMissingSubContainers).ToList();
		// The fetch status is returned, but the result always carries the original array, which is
		// modified in place.
		return PopulateMissingSubContainers(containersWithMissingSubContainers).WithResult(containerTreeItems);
	}

	/// <summary>
	/// Same rule as the array overload, applied to a single tree root.
	/// </summary>
	private OperationResult<NdContainerTreeItem?> PopulateMissingSubContainers(NdContainerTreeItem containerTreeItem)
	{
		if (containerTreeItem.Status != null)
		{
			containerTreeItem.SubContainers = new List<NdContainerTreeItem>();
			return OperationResult.Successful(containerTreeItem);
		}
		List<NdContainerTreeItem> containersWithMissingSubContainers = GetContainersWithMissingSubContainers(containerTreeItem).ToList();
		return PopulateMissingSubContainers(containersWithMissingSubContainers).WithResult(containerTreeItem);
	}

	private OperationResult PopulateMissingSubContainers(ICollection<NdContainerTreeItem> containersWithMissingSubContainers)
	{
		// An empty collection succeeds without a replica lookup or any request.
		if (containersWithMissingSubContainers.Count == 0)
		{
			return OperationResult.Successful();
		}
		// Reads the replica straight from the manager, so unlike GetUserNdSyncReplica, no
		// UnauthenticatedMessage is pushed when it is missing.
		NdSyncReplicaInfo? ndSyncReplicaInfo = ndSyncReplicaManager.GetReplica();
		if (ndSyncReplicaInfo != null)
		{
			return PopulateMissingSubContainers(ndSyncReplicaInfo.ReplicaID, containersWithMissingSubContainers);
		}
		return new OperationResult
		{
			Status = OperationStatus.ErrorInvalidCredentials
		};
	}

	/// <summary>
	/// Works through a queue of unloaded containers, fetching each one's tree on a worker task and
	/// queueing any still-unloaded nodes found in the fetched tree. It stops early at the first
	/// failure and returns that failure, or success if none is recorded.
	/// </summary>
	private OperationResult PopulateMissingSubContainers(string replicaId, ICollection<NdContainerTreeItem> containersWithMissingSubContainers)
	{
		ConcurrentQueue<NdContainerTreeItem> containersWithMissingSubcontainersToProcess = new ConcurrentQueue<NdContainerTreeItem>(containersWithMissingSubContainers);
		OperationResult populateMissingSubContainersOperationResult = OperationResult.Successful();
		// Concurrency is capped at twice the processor count; with 4 processors, 8 fetches can run
		// at once.
		int maxParallelRequests = environmentHelper.GetProcessorsCount() * 2;
		using SemaphoreSlim populateMissingSubContainersSemaphore = new SemaphoreSlim(maxParallelRequests, maxParallelRequests);
		using CancellationTokenSource populateMissingSubContainersCancellation = new CancellationTokenSource();
		List<Task> populateTasks = new List<Task>();
		// The inner loop can empty the queue while tasks are still running; once they finish they
		// may have queued more containers, so the outer loop checks the queue again after each
		// wait.
		while (!containersWithMissingSubcontainersToProcess.IsEmpty && !populateMissingSubContainersCancellation.IsCancellationRequested)
		{
			while (!containersWithMissingSubcontainersToProcess.IsEmpty && !populateMissingSubContainersCancellation.IsCancellationRequested)
			{
				if (containersWithMissingSubcontainersToProcess.TryDequeue(out var containerWithMissingSubContainers))
				{
					try
					{
						// Wait throws OperationCanceledException once a failure has cancelled the
						// source; the inner loop then stops, and the item just dequeued is not
						// fetched.
						populateMissingSubContainersSemaphore.Wait(populateMissingSubContainersCancellation.Token);
					}
					catch (OperationCanceledException)
					{
						break;
					}
					// Each fetch is a chain of Task.Run for the request, a continuation that reads
					// the result, a continuation that records faults, and a last continuation that
					// releases the permit. The last one has no token or options, so it runs
					// however the earlier steps end.
					Task<int> populateTask = Task.Run(() => PopulateMissingSubContainers(replicaId, containerWithMissingSubContainers), populateMissingSubContainersCancellation.Token).ContinueWith(delegate(Task<OperationResult<NdContainerTreeItem>> task)
					{
						// If the fetch threw, reading Result throws here, which faults this
						// continuation; the next continuation then sees it through task.Exception.
						OperationResult<NdContainerTreeItem> result = task.Result;
						if (!result.IsSuccessful)
						{
							// The shared result is written from worker tasks, so a later failure
							// can replace an earlier one before the loop ends.
							populateMissingSubContainersOperationResult = result;
							populateMissingSubContainersCancellation.Cancel();
						}
						else
						{
							// Scans the fetched tree, with the shared token, for nodes whose
							// SubContainers is still null and queues them for the outer loop.
							result.ContinueWith((NdContainerTreeItem containerTree) => GetContainersWithMissingSubContainers(containerTree, populateMissingSubContainersCancellation.Token)).ContinueWith(delegate(ICollection<NdContainerTreeItem> itemsWithMissingSubContainers)
							{
								// TakeWhile stops queueing as soon as cancellation is requested,
								// leaving the remaining nodes out.
								foreach (NdContainerTreeItem itemWithMissingSubContainers in itemsWithMissingSubContainers.TakeWhile((NdContainerTreeItem a) => !populateMissingSubContainersCancellation.IsCancellationRequested))
								{
									containersWithMissingSubcontainersToProcess.Enqueue(itemWithMissingSubContainers);
								}
							});
						}
					}, populateMissingSubContainersCancellation.Token).ContinueWith(delegate(Task task)
					{
						// A faulted step is logged, cancels the remaining work and is reported as
						// ErrorArgumentInvalid with the exception's message.
						if (task.Exception != null)
						{
							exceptionLogger.Log(task.Exception);
							populateMissingSubContainersCancellation.Cancel();
							populateMissingSubContainersOperationResult = new OperationResult
							{
								StatusMessage = task.Exception.Message,
								Status = OperationStatus.ErrorArgumentInvalid
							};
						}
					})
						.ContinueWith((Task _) => populateMissingSubContainersSemaphore.Release());
					populateTasks.Add(populateTask);
				}
			}
			try
			{
				// An AggregateException that contains any TaskCanceledException is ignored,
				// because cancellation follows a failure already recorded; any other exception is
				// logged.
				Task.WaitAll(populateTasks.ToArray());
			}
			catch (AggregateException ex) when (ex.InnerExceptions.Any((Exception e) => e is TaskCanceledException))
			{
			}
			catch (Exception exception)
			{
				exceptionLogger.Log(exception);
			}
			populateTasks.Clear();
		}
		// Stays Successful unless a task recorded a failure.
		return populateMissingSubContainersOperationResult;
	}

	/// <summary>
	/// Fetches the tree for one container, copies its SubContainers onto the item already in the
	/// caller's tree, and returns the fetched tree so it can be scanned for deeper unloaded nodes.
	/// </summary>
	private OperationResult<NdContainerTreeItem?> PopulateMissingSubContainers(string replicaId, NdContainerTreeItem containerTreeItemWithMissingSubContainers)
	{
		return restApiFacade.V1.Sync.GetContainerTree(replicaId, containerTreeItemWithMissingSubContainers.EnvelopeId).ContinueWith(delegate(NdContainerTreeItem containerTree)
		{
			containerTreeItemWithMissingSubContainers.SubContainers = containerTree.SubContainers;
			return containerTree;
		});
	}

	/// <summary>
	/// Walks the tree depth-first with an explicit stack and collects nodes whose SubContainers is
	/// null; an empty list counts as loaded. For a root with children A (null) and B (empty list),
	/// the result is [A]. With no token given, the default token is never cancelled.
	/// </summary>
	private ICollection<NdContainerTreeItem> GetContainersWithMissingSubContainers(NdContainerTreeItem containerTreeItem, CancellationToken? token = default(CancellationToken?))
	{
		CancellationToken cancellationToken = token.GetValueOrDefault();
		List<NdContainerTreeItem> list = new List<NdContainerTreeItem>();
		Stack<NdContainerTreeItem> stack = new Stack<NdContainerTreeItem>();
		stack.Push(containerTreeItem);
		while (stack.Any() && !cancellationToken.IsCancellationRequested)
		{
			NdContainerTreeItem ndContainerTreeItem = stack.Pop();
			if (ndContainerTreeItem.SubContainers == null)
			{
				list.Add(ndContainerTreeItem);
				continue;
			}
			foreach (NdContainerTreeItem subContainer in ndContainerTreeItem.SubContainers.WithCancellation(cancellationToken))
			{
				stack.Push(subContainer);
			}
		}
		return list;
	}

	/// <summary>
	/// Ids that are blank, already end with ".nev", or do not contain it are returned as given;
	/// otherwise everything after the last ".nev" is cut off, so "abc.nev:5" becomes "abc.nev".
	/// </summary>
	private string NormalizeEnvelopeId(string envelopeId)
	{
		if (string.IsNullOrWhiteSpace(envelopeId) || envelopeId.EndsWith(EnvelopeIdExtension) || !envelopeId.Contains(EnvelopeIdExtension))
		{
			return envelopeId;
		}
		return envelopeId.Substring(0, envelopeId.LastIndexOf(EnvelopeIdExtension) + EnvelopeIdExtension.Length);
	}

	/// <summary>
	/// Id takes the envelope and Identifier takes the document id; the link is also built from the
	/// document id.
	/// </summary>
	private void FillStorageItemInfoFrom(NdDocumentStat documentStat, StorageItemInfo info)
	{
		info.Id = documentStat.Envelope;
		info.Identifier = documentStat.Id;
		info.ItemType = TranslateItemTypeFromExtension(documentStat.Extension);
		info.Name = documentStat.Name;
		info.Extension = documentStat.Extension;
		// The modified date is converted to local time before it is stored.
		info.LastModified = documentStat.ModifiedDate.ToLocalTime();
		info.Url = ndLinkProvider.GetItemLink(documentStat.Id);
		// The new version number is used when present; otherwise the official version is used.
		info.Version = documentStat.NewVersion ?? documentStat.OfficialVersion;
	}

	/// <summary>
	/// Keeps the paging fields (CountEstimate, Name, Next) and reduces each item to its standard
	/// attributes.
	/// </summary>
	private NdList GetNdList(NdContentItemsListWithAttributes ndContentItemsList)
	{
		return new NdList
		{
			CountEstimate = ndContentItemsList.CountEstimate,
			Name = ndContentItemsList.Name,
			Next = ndContentItemsList.Next,
			Results = (from attr in ndContentItemsList.NdContentItemWithAttributes
				select attr.StandardAttributes).ToArray()
		};
	}

	/// <summary>
	/// The extension is lower-cased before matching, so "NDFLD" is a folder; any extension without
	/// a match, such as "docx", maps to File.
	/// </summary>
	private StorageItemType TranslateItemTypeFromExtension(string? extension)
	{
		switch (extension.NullCheck((string e) => e.ToLower()))
		{
		case NdFolderExtension:
			return StorageItemType.Folder;
		case NdSavedSearchExtension:
			return StorageItemType.SavedSearch;
		case NdWorkspaceExtension:
			return StorageItemType.Workspace;
		case NdFilterExtension:
			return StorageItemType.Filter;
		default:
			return StorageItemType.File;
		}
	}

	/// <summary>
	/// Normalizes the ancestors' paths first, then the synced containers inside the tree; a null
	/// tree is returned as null.
	/// </summary>
	private NdContainerTreeItem NormalizeContainerTreeNdPath(NdContainerTreeItem? ndContainerTree)
	{
		NormalizeContainerAncestorsPaths(ndContainerTree);
		ndContainerTree?.ExecuteActionOnSyncedContainersInTree(NormalizeContainerTreeItemNdPaths);
		return ndContainerTree;
	}

	private void NormalizeContainerAncestorsPaths(NdContainerTreeItem? ndContainerTreeItem)
	{
		// A null item or a null ancestor list leaves nothing to normalize.
		IEnumerable<NdContainerTreeItem> ancestors = ndContainerTreeItem?.Ancestors;
		if (ancestors == null)
		{
			ancestors = Array.Empty<NdContainerTreeItem>();
		}
		foreach (NdContainerTreeItem item in ancestors)
		{
			NormalizeContainerTreeItemNdPaths(item);
		}
	}

	private void NormalizeContainerTreeItemNdPaths(NdContainerTreeItem ndContainerTreeItem)
	{
		ndContainerTreeItem.Path = pathNormalizer.NormalizeNdPath(ndContainerTreeItem.Path);
	}

	/// <summary>
	/// A null array loops over nothing and is returned as null; otherwise items are changed in
	/// place and the same array is returned.
	/// </summary>
	private NdContainerTreeItem[] NormalizeContainerTreesNdPaths(NdContainerTreeItem[] ndContainersTrees)
	{
		IEnumerable<NdContainerTreeItem> enumerable = ndContainersTrees;
		if (enumerable == null)
		{
			enumerable = Array.Empty<NdContainerTreeItem>();
		}
		foreach (NdContainerTreeItem item in enumerable)
		{
			NormalizeContainerTreeNdPath(item);
		}
		return ndContainersTrees;
	}

	private NdChangeCommand[] NormalizeChangeCommandsNdPaths(NdChangeCommand[]? ndChangeCommands)
	{
		// Only commands with a non-blank path are normalized; a null array is returned as null.
		IEnumerable<NdChangeCommand> changeCommandsWithPath = ndChangeCommands?.Where((NdChangeCommand c) => !string.IsNullOrWhiteSpace(c.Path));
		if (changeCommandsWithPath == null)
		{
			changeCommandsWithPath = Array.Empty<NdChangeCommand>();
		}
		foreach (NdChangeCommand item in changeCommandsWithPath)
		{
			item.Path = pathNormalizer.NormalizeNdPath(item.Path);
		}
		return ndChangeCommands;
	}

	/// <summary>
	/// Used when the cabinet reports a file as too big: no upload method is recorded and the status
	/// is ErrorOperationProhibited.
	/// </summary>
	private DocumentUploadResult<T> CreateFileTooBigResult<T>()
	{
		return new DocumentUploadResult<T>(DocumentUploadMethod.None)
		{
			Status = OperationStatus.ErrorOperationProhibited
		};
	}
}
