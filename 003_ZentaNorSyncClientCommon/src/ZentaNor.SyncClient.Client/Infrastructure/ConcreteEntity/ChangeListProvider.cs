/*
 * Builds lists of ChangeCommand objects that say what must be synchronized, from two sources.
 * Container change lists and single-document information come from REST calls made through
 * ndSyncClient.CallRestSafely, and their results are mapped with ContinueWith into an
 * OperationResult<List<ChangeCommand>>. Container tree changes are taken directly from
 * ndContainerTreeManager. For a document, the server's information is compared with the local
 * SyncItem to choose between a GET command, a RENAME command or no command.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ZentaNor.Rest.Contracts.Models;
using ZentaNor.SyncClient.Common.DAL.Models;
using ZentaNor.SyncClient.Common.Infrastructure.AbstractEntity;
using ZentaNor.SyncClient.Common.Infrastructure.Models;
using V1 = ZentaNor.Rest.Contracts.Models.V1;

namespace ZentaNor.SyncClient.Common.Infrastructure.ConcreteEntity
{
    public class ChangeListProvider : IChangeListProvider
    {
        private readonly INdSyncClient ndSyncClient;

        private readonly INdContainerTreeManager ndContainerTreeManager;

        public ChangeListProvider(INdSyncClient ndSyncClient, INdContainerTreeManager ndContainerTreeManager)
        {
            this.ndSyncClient = ndSyncClient;
            this.ndContainerTreeManager = ndContainerTreeManager;
        }

        public OperationResult<List<ChangeCommand>> GetChangeListForContainer(ContainerToSynchronize syncedContainer)
        {
            // The change list is requested by the container's EnvelopeId with 0 as the second
            // argument, and every converted command is stamped with the container's UserId.
            return ndSyncClient.CallRestSafely(client => client.GetChangeList(syncedContainer.EnvelopeId, 0))
                .ContinueWith((ndChangeCommands) =>
                    ConvertNdChangeCommands(ndChangeCommands, syncedContainer.UserId));
        }

        /// <summary>
        /// A null sequence from the server becomes an empty list, so this converter never hands
        /// null to the caller.
        /// </summary>
        private List<ChangeCommand> ConvertNdChangeCommands(IEnumerable<V1.NdChangeCommand> ndChangeCommands, string userId) =>
            ndChangeCommands?.Select(ndChangeCommand => new ChangeCommand(ndChangeCommand, userId)).ToList() ??
            new List<ChangeCommand>();

        public void ConfirmChangeListForContainer(ContainerToSynchronize syncedContainer)
        {
            // The OperationResult returned by CallRestSafely is not inspected here, so the caller
            // learns nothing about the outcome of the confirmation.
            ndSyncClient.CallRestSafely(client => client.ConfirmChangeList(syncedContainer.EnvelopeId));
        }

        public OperationResult<List<ChangeCommand>> GetContainerChanges(string containerId, string userId)
        {
            // Both container-change methods pass straight through to the tree manager; no REST
            // call is made in this class for them.
            return ndContainerTreeManager.GetContainerChanges(containerId, userId);
        }

        public OperationResult<List<ChangeCommand>> GetContainersChanges(string userId)
        {
            return ndContainerTreeManager.GetContainersChanges(userId);
        }

        public OperationResult<List<ChangeCommand>> GetDocumentChanges(SyncItem documentSyncItem)
        {
            // The resulting list holds either zero commands or one.
            return ndSyncClient.CallRestSafely(client => client.GetDocumentInfo(documentSyncItem.EnvelopeId, false))
                .ContinueWith((ndDocumentInfo) =>
                    GetDocumentUpdateChangeCommands(documentSyncItem, ndDocumentInfo).ToList());
        }

        /// <summary>
        /// The server counts as newer when the sync item has an UnofficialVersionNumber or its
        /// SyncMod is lower than the server's. For example, local SyncMod 5 against server 7 keeps
        /// the GET command. At 7 against 7 with names "Report.docx" and "report.DOCX", nothing is
        /// returned because the names match ignoring case. At 7 against 7 with "Report.docx" and
        /// "Plan.docx", a RENAME command is returned.
        /// </summary>
        private IEnumerable<ChangeCommand> GetDocumentUpdateChangeCommands(
            SyncItem documentSyncItem,
            V1.NdDocumentInformation ndDocumentInformation)
        {
            // The command starts as GET, and its Name (taken from the server information) is what
            // the local NdName is compared against below.
            var changeCommand = new ChangeCommand(documentSyncItem, ndDocumentInformation, "GET");

            // if server version is newer then the sync record, then get the document
            var serverVersionNewer = documentSyncItem.UnofficialVersionNumber != null ||
                                     documentSyncItem.SyncMod < ndDocumentInformation.DocInfo.SyncMod;

            // update name of the document if needed. It is skipped, if get is needed, because after rename also set the version will be done
            if (!serverVersionNewer && !string.Equals(documentSyncItem.NdName, changeCommand.Name, StringComparison.OrdinalIgnoreCase))
            {
                changeCommand.Command = "RENAME";
            }
            else if (!serverVersionNewer)
            {
                return Enumerable.Empty<ChangeCommand>();
            }

            return new[] { changeCommand };
        }
    }
}
