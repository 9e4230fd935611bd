/*
 * Runs six file and workspace lookups through the inherited CallServiceWithResult helper. Each
 * method wraps a same-named call on the client in a lambda, and the helper decides when to run it
 * and with which client. All six forward their arguments unchanged and carry the same four
 * attributes. Two of them also pass operationId to the helper as a separate argument.
 */
using System.Collections.Generic;
using ZentaNor.Rest.Contracts.Models;
using ZentaNor.Client.Common.Contracts.Infrastructure;
using ZentaNor.Client.Common.Contracts.Models;
using ZentaNor.Client.Common.Contracts.Interfaces;
using ZentaNor.Client.AddIn.Dal.EchoingService;
using ZentaNor.Decorators.Contract;
using ZentaNor.IoC;
using DecoratorAddin.Decorators;
using System;

namespace ZentaNor.Client.AddIn.Dal
{
    public partial class NdFileExplorerAdapter : EchoingServiceAdapterBase, INdFileExplorerAdapter, IAreaAwareClass
    {
        [TraceLogCall]
	[RestartHost]
	[OperationUnauthenticated]
	[OperationConnectionIssue]
	public OperationResult<Tuple<string, List<StorageItemInfo>>> GetRecentlyAddedDocuments(string documentTypeFilter, bool loadEmailAttributes, SortingInfo sortingInfo, string skiptoken, string operationId)
        {
            // operationId goes to the helper as well as into the lambda, so the helper has the id
            // without running the delegate.
            return CallServiceWithResult(client => client.GetRecentlyAddedDocuments(documentTypeFilter, loadEmailAttributes, sortingInfo, skiptoken, operationId), operationId);
        }

        [TraceLogCall]
	[RestartHost]
	[OperationUnauthenticated]
	[OperationConnectionIssue]
        public OperationResult<List<StorageItemInfo>> GetRecentWorkspaces(string cabinetId)
        {
            // The lambda only captures cabinetId, and nothing is sent until the helper invokes it
            // with a client.
            return CallServiceWithResult(client => client.GetRecentWorkspaces(cabinetId));
        }

        [TraceLogCall]
	[RestartHost]
	[OperationUnauthenticated]
	[OperationConnectionIssue]
        public OperationResult<List<StorageItemInfo>> GetFavoriteWorkspaces(string cabinetId)
        {
            return CallServiceWithResult(client => client.GetFavoriteWorkspaces(cabinetId));
        }

        [TraceLogCall]
	[RestartHost]
	[OperationUnauthenticated]
	[OperationConnectionIssue]
        public OperationResult<List<StorageItemInfo>> GetDirectories(StorageItemInfo parentDirectory)
        {
            // parentDirectory is forwarded as given, with no null check at this level.
            return CallServiceWithResult(client => client.GetDirectories(parentDirectory));
        }

        [TraceLogCall]
	[RestartHost]
	[OperationUnauthenticated]
	[OperationConnectionIssue]
        public OperationResult<List<NdPathItem>> GetItemPath(StorageItemInfo storageItem)
        {
            return CallServiceWithResult(client => client.GetItemPath(storageItem));
        }

	[TraceLogCall]
	[RestartHost]
	[OperationUnauthenticated]
	[OperationConnectionIssue]
        public OperationResult<Tuple<string, List<StorageItemInfo>>> GetQueryContent(StorageItemInfo storageItem, string documentTypeFilter, bool loadEmailAttributes, bool foldersOnly, SortingInfo sortingInfo, string skipToken, string operationId)
        {
            // This uses the same two-argument form as GetRecentlyAddedDocuments, and skipToken,
            // foldersOnly and sortingInfo pass through untouched.
            return CallServiceWithResult(client => client.GetQueryContent(storageItem, documentTypeFilter, loadEmailAttributes, foldersOnly, sortingInfo, skipToken, operationId), operationId);
        }
    }
}
