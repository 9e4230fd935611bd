/*
 * Forwards each operation to a client obtained through the inherited CallServiceWithResult or
 * CallService helpers, passing every argument unchanged inside a lambda. Each public method is a
 * one-line wrapper, so its behaviour around the call comes from the attributes on it and from the
 * base class, not from its own body. Every method except SaveDocument returns the client's
 * OperationResult to the caller. Every method except SaveDocument carries the same five
 * attributes; SaveDocument has only LogEnterExit and RestartEchoingHost.
 */
using DecoratorAddin.Decorators;
using ZentaNor.Client.AddIn.Dal.EchoingService;
using ZentaNor.Client.Common;
using ZentaNor.Client.Common.Contracts.Interfaces;
using ZentaNor.Client.Common.Contracts.Models;
using ZentaNor.Decorators.Contract;
using ZentaNor.Rest.Contracts.Models;
using ZentaNor.Rest.Contracts.Models.V1;
using System;
using System.Collections.Generic;

namespace ZentaNor.Client.AddIn.Dal
{
    public partial class EchoingServiceAdapter
        : EchoingServiceAdapterBase, IEchoingServiceAdapter, IAreaAwareClass
    {
        [RestartEchoingHost]
        [LogEnterExit]
        [CarryThroughExceptions(typeof(OperationUnauthenticatedException))]
        [RetryAfterWebException]
        [RetryAfterTouchServiceOperationUnauthenticated]
        public OperationResult<DocumentEchoInfo> CreateMessage(bool isCabinetDestination, string directoryId,
            DocumentInfo documentInfo, EmailMetadata messageInfo,
            DateTime? modified = null, bool? allowClosedAttributes = null,
            string operationId = null)
        {
            // The lambda receives the client from the base helper. modified, allowClosedAttributes
            // and operationId default to null and are forwarded as null when omitted, since this
            // method applies no default of its own.
            return CallServiceWithResult(client =>
                client.CreateMessage(isCabinetDestination, directoryId, documentInfo, messageInfo,
                    modified, allowClosedAttributes, operationId));
        }

        [LogEnterExit]
        [RestartEchoingHost]
        [CarryThroughExceptions(typeof(OperationUnauthenticatedException))]
        [RetryAfterWebException]
        [RetryAfterTouchServiceOperationUnauthenticated]
        public OperationResult<DocumentEchoInfo> CreateDocumentForOutlookAttachment(bool isCabinetDestination,
            string directoryId, DocumentInfo documentInfo, bool? allowClosedAttributes = null,
            string operationId = null)
        {
            // Unlike CreateMessage, no EmailMetadata or modification time is sent. Only the
            // destination flag, directory id, document info and the optional values reach the
            // client.
            return CallServiceWithResult(client =>
                client.CreateDocumentForOutlookAttachment(isCabinetDestination, directoryId, documentInfo,
                    allowClosedAttributes, operationId));
        }

        [LogEnterExit]
        [RestartEchoingHost]
        [CarryThroughExceptions(typeof(OperationUnauthenticatedException))]
        [RetryAfterWebException]
        [RetryAfterTouchServiceOperationUnauthenticated]
        public OperationResult<DuplicationSearchResult> SearchDuplicates(string cabinetId,
            StorageItemType directoryType, string directoryId, string parentWorkspaceId,
            EmailDuplicateSearchData emailDuplicateSearchData, List<ProfileAttribute> profileAttributes,
            List<NdDocumentPermission> permissions, string operationId = null)
        {
            // The profileAttributes and permissions lists are passed as the same references, and
            // this method neither copies them nor checks them for null.
            return CallServiceWithResult(client => client.SearchDuplicates(cabinetId, directoryType, directoryId, parentWorkspaceId,
                emailDuplicateSearchData, profileAttributes, permissions, operationId));
        }

        /// <summary>
        /// This method lacks the CarryThroughExceptions and both Retry attributes that the other
        /// methods carry.
        /// </summary>
        [LogEnterExit]
        [RestartEchoingHost]
        public void SaveDocument(SaveDocumentParameters parameters)
        {
            // Uses CallService rather than CallServiceWithResult, so nothing from the client call
            // is returned to the caller.
            CallService(client => client.SaveDocument(parameters));
        }

        /// <inheritdoc cref="IEchoingServiceAdapter.DeleteEmailShell"/>
        [LogEnterExit]
        [RestartEchoingHost]
        [CarryThroughExceptions(typeof(OperationUnauthenticatedException))]
        [RetryAfterWebException]
        [RetryAfterTouchServiceOperationUnauthenticated]
        public OperationResult DeleteEmailShell(string id)
        {
            // The id is forwarded without any null or empty check here.
            return CallServiceWithResult(client => client.DeleteEmailShell(id));
        }

        /// <inheritdoc cref="IEchoingServiceAdapter.DeleteDocument"/>
        [LogEnterExit]
        [RestartEchoingHost]
        [CarryThroughExceptions(typeof(OperationUnauthenticatedException))]
        [RetryAfterWebException]
        [RetryAfterTouchServiceOperationUnauthenticated]
        public OperationResult DeleteDocument(string id)
        {
            // Same pattern as DeleteEmailShell, but it calls the client's DeleteDocument.
            return CallServiceWithResult(client => client.DeleteDocument(id));
        }

        /// <inheritdoc cref="IEchoingServiceAdapter.DeleteDocumentVersion"/>
        [LogEnterExit]
        [RestartEchoingHost]
        [CarryThroughExceptions(typeof(OperationUnauthenticatedException))]
        [RetryAfterWebException]
        [RetryAfterTouchServiceOperationUnauthenticated]
        public OperationResult DeleteDocumentVersion(string id, int documentVersion,
            string localFileName, int? previousOfficialVersion = null)
        {
            // previousOfficialVersion is forwarded as null when omitted. documentVersion and
            // localFileName pass through with no range or null check in this method.
            return CallServiceWithResult(client =>
                client.DeleteDocumentVersion(id, documentVersion, localFileName, previousOfficialVersion));
        }
    }
}
