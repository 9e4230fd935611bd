/*
 * Forwards file-explorer requests for workspace content, folder creation, permissions, links and
 * cancellation to a service client, one public method per client call. Each method wraps its
 * client call in a lambda and hands it to CallServiceWithResult when a value comes back, or to
 * CallService when none does. Arguments pass through unchanged, except that
 * CopyGroupLinkToClopboard first copies its ids into a list. No state is kept here between calls.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ZentaNor.Client.AddIn.Dal.EchoingService;
using ZentaNor.Client.Common.Contracts.Infrastructure;
using ZentaNor.Client.Common.Contracts.Interfaces;
using ZentaNor.Client.Common.Contracts.Models;
using ZentaNor.Rest.Contracts.Models;
using ZentaNor.Rest.Contracts.Models.V1;
using ZentaNor.Decorators;
using ZentaNor.Decorators.Contract;

namespace ZentaNor.Client.AddIn.Dal
{
    public partial class NdFileExplorerAdapter : EchoingServiceAdapterBase, INdFileExplorerAdapter, IAreaAwareClass
    {
        [TraceLogCall(DecoratorTypes.LogWithBothParametersAndReturnValue)]
        [RestartHost]
        [OperationUnauthenticated]
        [OperationConnectionIssue]
        public OperationResult<bool> IsDefaultSortByKey()
        {
            // The client is supplied by the base helper through the lambda parameter, so this
            // adapter never creates or holds one itself.
            return CallServiceWithResult(client => client.IsDefaultSortByKey());
        }

        [TraceLogCall(DecoratorTypes.LogWithBothParametersAndReturnValue)]
        [RestartHost]
        [OperationUnauthenticated]
        [OperationConnectionIssue]
        public OperationResult<Tuple<string, List<StorageItemInfo>>> GetWorkspaceContent(StorageItemInfo storageItem,
            string documentTypeFilter, bool loadEmailAttributes, bool foldersOnly,
            WorkspacesViewTypes viewType, SortingInfo sortingInfo, string skipToken, string operationId)
        {
            // Unlike the other calls, operationId is also passed to CallServiceWithResult itself.
            // This is the same id that CancelOperation later accepts, so a caller can cancel a
            // listing by reusing the id it started with.
            return CallServiceWithResult(client => client.GetWorkspaceContent(storageItem, documentTypeFilter,
                loadEmailAttributes, foldersOnly, viewType, sortingInfo, skipToken, operationId), operationId);
        }

        [TraceLogCall(DecoratorTypes.LogParameters)]
        [RestartHost]
        public void CancelOperation(string operationId)
        {
            // Nothing is returned, so the caller gets no result from the cancel request.
            CallService(client => client.CancelOperation(operationId));
        }

        [TraceLogCall(DecoratorTypes.LogWithBothParametersAndReturnValue)]
        [RestartHost]
        [OperationUnauthenticated]
        [OperationConnectionIssue]
        public OperationResult<StorageItemInfo> CreateFolder(string folderName, StorageItemInfo locationInfo,
            string cabinetId)
        {
            // The client's result is returned as is, typed as OperationResult<StorageItemInfo>
            // with the created folder.
            return CallServiceWithResult(client =>
                client.CreateFolder(folderName, locationInfo, cabinetId));
        }

        [TraceLogCall(DecoratorTypes.LogWithBothParametersAndReturnValue)]
        [RestartHost]
        [OperationUnauthenticated]
        [OperationConnectionIssue]
        public OperationResult<List<NdDocumentPermission>> GetItemPermissions(StorageItemInfo itemInfo)
        {
            return CallServiceWithResult(client =>
                client.GetItemPermissions(itemInfo));
        }

        [TraceLogCall(DecoratorTypes.LogParameters)]
        [RestartHost]
        public void CopyDocumentLinkToClipboard(string documentId, int? version = null)
        {
            // A null version goes through to the client unchanged when the caller leaves it out.
            CallService(client =>
                client.CopyDocumentLinkToClipboard(documentId, version));
        }

        [TraceLogCall(DecoratorTypes.LogParameters)]
        [RestartHost]
        public void CopyContainerLinkToClipboard(string containerId, StorageItemType containerType)
        {
            CallService(client =>
                client.CopyContainerLinkToClipboard(containerId, containerType));
        }

        [TraceLogCall(DecoratorTypes.LogWithBothParametersAndReturnValue)]
        [RestartHost]
        public string GetContainerLink(string containerId, StorageItemType containerType)
        {
            // This is the only value-returning method typed as a plain string, and it carries only
            // the tracing and RestartHost attributes.
            return CallServiceWithResult(client => client.GetContainerLink(containerId, containerType));
        }

        [TraceLogCall(DecoratorTypes.LogParameters)]
        [RestartHost]
        public void CopyGroupLinkToClopboard(IEnumerable<string> documentIds)
        {
            // ToList runs inside the lambda, so the ids are enumerated only when the base helper
            // invokes it. A null documentIds throws there.
            CallService(client =>
                client.CopyGroupLinkToClopboard(documentIds.ToList()));
        }
    }

}
