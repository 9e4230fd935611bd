using ZentaNor.Client.AddIn.Dal.EchoingService;
using ZentaNor.Client.Common.Contracts.Enums;
using ZentaNor.Client.Common.Contracts.Interfaces;
using ZentaNor.Client.Common.Contracts.Models;
using ZentaNor.Decorators.Contract;
using ZentaNor.Decorators.Contract.TraceLogger;
using ZentaNor.Rest.Contracts.Enums.V2;
using ZentaNor.Rest.Contracts.Models;
using ZentaNor.Rest.Contracts.Models.V2;
using System;
using System.Collections.Generic;
using System.Linq;
using System.ServiceModel;

namespace ZentaNor.Client.AddIn.Dal
{
    /// <summary>
    /// The client for Folder Explorer to consume Storage service (the host).  
    /// This client can consume the storage services from the client project.  
    /// Currently, all methods in the adapter consume the storage services.
    /// </summary>
    public partial class NdFileExplorerAdapter : EchoingServiceAdapterBase, INdFileExplorerAdapter, IAreaAwareClass
    {
        #region Remote Service Methods

        /// <summary>
        /// Demote an item (Folder or Workspace Item) from Personal Favorites to Personal Workspace
        /// </summary>
        /// <param name="id">Thid of the item</param>
        /// <param name="latestVersionNumber">Latest Version Id</param>
        /// <param name="optionalAttributes"> List of optional attributes to be returned in the response</param>
        /// <returns> The operation result containing demoted document if no error, Error details otherwise</returns>
        [Call, OperationConnectionIssueDecorator, OperationUnauthenticatedDecorator, RestartHostDecorator]
        public OperationResult<DocumentInfo> Demote(string id, int latestVersionNumber, List<OptionalAttributes> optionalAttributes = null)
        {
            // optionalAttributes is forwarded unchanged, so the default null reaches the service
            // as null rather than as an empty list.
            return CallServiceWithResult(client => client.Demote(id, latestVersionNumber, optionalAttributes));
        }

        /// <summary>
        /// Save dialog visual parameters for view type.
        /// </summary>
        /// <param name="viewTypeName">Type of the view <see cref="ZentaNor.Client.Common.Contracts.Enums.ViewType"/></param>
        /// <param name="dialogVisualParameters">Visual parameters : <see cref="ZentaNor.Client.Common.Contracts.Models.DialogVisualParameters"/></param>
        [Call, OperationConnectionIssueDecorator, RestartHostDecorator]
        public void SaveDialogViewProperties(string viewTypeName, DialogVisualParameters dialogVisualParameters)
        {
            // Pairs with LoadDialogViewProperties, which takes the same view type name. The call
            // returns nothing, and unlike the reads this write carries no
            // OperationUnauthenticatedDecorator.
            CallService(client => client.SaveDialogViewProperties(viewTypeName, dialogVisualParameters));
        }

        /// <summary>
        /// Load dialog visual parameters for view type.
        /// </summary>
        /// <param name="viewTypeName">Type of the view <see cref="ZentaNor.Client.Common.Contracts.Enums.ViewType"/></param>
        /// <returns>Visual parameters : <see cref="ZentaNor.Client.Common.Contracts.Models.DialogVisualParameters"/></returns>
        [Call, OperationConnectionIssueDecorator, RestartHostDecorator]
        public DialogVisualParameters LoadDialogViewProperties(string viewTypeName)
        {
            // The contract returns the parameters bare rather than inside an OperationResult,
            // unlike LoadAdvancedSearchProperties.
            return CallServiceWithResult(client => client.LoadDialogViewProperties(viewTypeName));
        }

        /// <summary>
        /// Get document attachments
        /// </summary>
        /// <param name="id">Document Id</param>
        /// <param name="operationId">Optional, Operation Id (for telemetry)</param>
        /// <returns><see cref="OperationResult{T}"/></returns>
        [Call, OperationConnectionIssueDecorator, OperationUnauthenticatedDecorator, RestartHostDecorator]
        public OperationResult<List<DocumentAttachment>> GetAttachments(string id, string operationId = null)
        {
            // operationId goes both to the host call and to CallServiceWithResult itself; it stays
            // null when the caller omits it.
            return CallServiceWithResult(client => client.GetAttachments(id, operationId), operationId);
        }

        /// <summary>
        /// Load Advanced Search Parameters
        /// </summary>
        /// <param name="cabinetId">Cabinet Id</param>
        /// <returns><see cref="OperationResult{T}"/></returns>
        [Call, OperationConnectionIssueDecorator, OperationUnauthenticatedDecorator, RestartHostDecorator]
        public OperationResult<AdvancedSearchParameters> LoadAdvancedSearchProperties(string cabinetId)
        {
            // Pairs with SaveAdvancedSearchProperties, which takes the same cabinet id.
            return CallServiceWithResult(client => client.LoadAdvancedSearchProperties(cabinetId));
        }

        /// <summary>
        /// Save Advanced Search Parameters
        /// </summary>
        /// <param name="cabinetId">Cabinet Id</param>
        /// <param name="advancedSearchParameters">Parameters</param>
        [Call, OperationConnectionIssueDecorator, RestartHostDecorator]
        public void SaveAdvancedSearchProperties(string cabinetId, AdvancedSearchParameters advancedSearchParameters)
        {
            // Void call without OperationUnauthenticatedDecorator, matching the other save and set
            // methods here.
            CallService(client => client.SaveAdvancedSearchProperties(cabinetId, advancedSearchParameters));
        }

        /// <summary>
        /// Set default navigation location
        /// </summary>
        /// <param name="navigationLocation">Navigation location</param>
        [Call, OperationConnectionIssueDecorator, RestartHostDecorator]
        public void SetDefaultNavigationLocation(string navigationLocation)
        {
            // Pairs with GetDefaultNavigationLocation. Like the other writes, it has no
            // OperationUnauthenticatedDecorator.
            CallService(client => client.SetDefaultNavigationLocation(navigationLocation));
        }

        /// <summary>
        /// Get Default Navigation Location
        /// </summary>
        /// <returns><see cref="OperationResult{T}"/></returns>
        [Call, OperationConnectionIssueDecorator, OperationUnauthenticatedDecorator, RestartHostDecorator]
        public OperationResult<string> GetDefaultNavigationLocation()
        {
            // The location comes back as a string inside an OperationResult; this adapter does not
            // parse it.
            return CallServiceWithResult(client => client.GetDefaultNavigationLocation());
        }

        /// <summary>
        /// This method has no doc comment. It carries the same decorator set as the reads,
        /// including OperationUnauthenticatedDecorator.
        /// </summary>
        [Call, OperationConnectionIssueDecorator, OperationUnauthenticatedDecorator, RestartHostDecorator]
        public OperationResult SetMyDefaultSortScope(bool useSortByKey)
        {
            // The contract returns a non-generic OperationResult here, and the adapter passes it
            // through as is.
            return CallServiceWithResult(client => client.SetMyDefaultSortScope(useSortByKey));
        }

        #endregion
    }
}
