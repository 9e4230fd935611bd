/*
 * Forwards file-explorer requests for repositories, cabinets, document containers, openable
 * extensions, Outlook document-list settings and email history actions to a service client
 * obtained through the inherited EchoingServiceAdapterBase helpers. Each method hands a single
 * lambda to CallServiceWithResult when it returns data or to CallService when it does not, so
 * calling the client stays with the base class. Methods that return OperationResult also carry the
 * unauthenticated and connection-issue decorators, while the others carry only the restart-host
 * decorator and return bare values.
 */
using ZentaNor.Client.AddIn.Dal.EchoingService;
using ZentaNor.Client.Common.Contracts.Interfaces;
using ZentaNor.Client.Common.Contracts.Models;
using ZentaNor.Decorators;
using ZentaNor.Decorators.Contract;
using ZentaNor.Rest.Contracts.Models;
using System.Collections.Generic;

namespace ZentaNor.Client.AddIn.Dal
{
    /// <summary>
    /// <inheritdoc cref="INdFileExplorerAdapter"/>
    /// </summary>
    [TraceLogCallDecoratorClass]
    public partial class NdFileExplorerAdapter : EchoingServiceAdapterBase, INdFileExplorerAdapter, IAreaAwareClass
    {
        /// <inheritdoc cref="INdFileExplorerAdapter.GetRepositories"/>
        [RestartHostDecorator]
        [OperationUnauthenticatedDecorator]
        [OperationConnectionIssueDecorator]
        public OperationResult<List<StorageItemInfo>> GetRepositories()
        {
            // No arguments are needed; whatever the client returns becomes this method's
            // OperationResult.
            return CallServiceWithResult(client => client.GetRepositories());
        }

        /// <inheritdoc cref="INdFileExplorerAdapter.GetCabinets"/>
        [RestartHostDecorator]
        [OperationUnauthenticatedDecorator]
        [OperationConnectionIssueDecorator]
        public OperationResult<List<StorageItemInfo>> GetCabinets(string parentRepositoryId)
        {
            // The lambda captures parentRepositoryId and passes it on unchanged, so a null or
            // empty id reaches the client unchecked.
            return CallServiceWithResult(client =>
                client.GetCabinets(parentRepositoryId));
        }

        /// <inheritdoc cref="INdFileExplorerAdapter.GetCurrentUserPrimaryCabinetId"/>
        [RestartHostDecorator]
        [OperationUnauthenticatedDecorator]
        [OperationConnectionIssueDecorator]
        public OperationResult<string> GetCurrentUserPrimaryCabinetId()
        {
            // Same shape as GetRepositories, but the payload is a single id string rather than a
            // list.
            return CallServiceWithResult(client => client.GetCurrentUserPrimaryCabinetId());
        }

        /// <inheritdoc cref="INdFileExplorerAdapter.RegisterDocumentEmailCopyAction"/>
        [RestartHostDecorator]
        public void RegisterDocumentEmailCopyAction(string documentId, int? documentVersion, string historyAction)
        {
            // documentVersion stays nullable all the way to the client; no default version is
            // chosen here.
            CallService(client =>
                client.RegisterDocumentEmailCopyAction(documentId, documentVersion, historyAction));
        }

        /// <inheritdoc cref="INdFileExplorerAdapter.RegisterDocumentEmailLinkAction"/>
        [RestartHostDecorator]
        public void RegisterDocumentEmailLinkAction(string documentId, string historyAction)
        {
            // Unlike the copy action, no version is sent, only the document id and history action.
            CallService(client => client.RegisterDocumentEmailLinkAction(documentId, historyAction));
        }

        /// <inheritdoc cref="INdFileExplorerAdapter.GetOutlookDocumentListVisualParameters"/>
        [RestartHostDecorator]
        public OutlookDocumentListPanelVisualParameters GetOutlookDocumentListVisualParameters()
        {
            // The same helper that yields OperationResult elsewhere returns the bare panel
            // parameters here.
            return CallServiceWithResult(client => client.GetOutlookDocumentListVisualParameters());
        }

        /// <inheritdoc cref="INdFileExplorerAdapter.SaveOutlookDocumentListParameters"/>
        [RestartHostDecorator]
        public void SaveOutlookDocumentListParameters(OutlookDocumentListPanelVisualParameters param)
        {
            // The parameters object is passed by reference to the client as received, with no copy
            // or validation.
            CallService(client => client.SaveOutlookDocumentListParameters(param));
        }

        /// <inheritdoc cref="INdFileExplorerAdapter.GetAllAvailableForOpeningExtensions"/>
        [RestartHostDecorator]
        public List<string> GetAllAvailableForOpeningExtensions()
        {
            // The extension list is returned directly, without an OperationResult wrapper.
            return CallServiceWithResult(client => client.GetAllAvailableForOpeningExtensions());
        }

        /// <inheritdoc cref="INdFileExplorerAdapter.GetDocumenContainers"/>
        [RestartHostDecorator]
        [OperationUnauthenticatedDecorator]
        [OperationConnectionIssueDecorator]
        public OperationResult<List<DocumentContainer>> GetDocumenContainers(string documentId)
        {
            // The method name is spelled as it is on the client and the interface, so any rename
            // must change all three together.
            return CallServiceWithResult(client => client.GetDocumenContainers(documentId));
        }
    }
}
