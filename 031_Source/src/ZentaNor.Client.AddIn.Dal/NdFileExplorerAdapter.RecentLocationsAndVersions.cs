/*
 * Adds document, version and recent-location operations to the adapter, each forwarding its
 * arguments to a service client through the CallService or CallServiceWithResult helpers. Methods
 * with a result wrap the client's return value in an OperationResult, while the void methods call
 * CallService. Only UpdateSuggestiveRecentLocation does more than forward: after the client call,
 * it pushes a ResetSuggestiveLocationsMessage on GlobalEvents. Every method carries trace logging
 * and restart-host attributes, and the methods that return a result also carry the
 * connection-issue and unauthenticated decorators.
 */
using System.Collections.Generic;
using ZentaNor.Client.Common.Contracts.Interfaces;
using ZentaNor.Client.Common.Contracts.Models;
using ZentaNor.Client.Common.Contracts.Models.Messages;
using ZentaNor.Client.Common.Contracts.netfx.System.Reactive;
using ZentaNor.Decorators;
using ZentaNor.Decorators.Contract;
using ZentaNor.Rest.Contracts.Enums.V2;
using ZentaNor.Rest.Contracts.Models;
using ZentaNor.Rest.Contracts.Models.V1;

namespace ZentaNor.Client.AddIn.Dal {
    /// <summary>
    /// Provides functionality to access AddIn Service Component Explorer.
    /// </summary>
    public partial class NdFileExplorerAdapter : EchoingServiceAdapterBase, INdFileExplorerAdapter, IAreaAwareClass {
        [TraceLogOnException(ActivityTrace = "ACTIVITY GetDocumentInfo",
        IsErrorLoggingSuppressedOnExit = true,
        ComponentNames = "FILEEXPLORER",
        MinLevelForMethodLogging = 1,
        ActivityId = "activityId",
        LogInputValues = false)]
        [OperationConnectionIssueDecorator]
        [OperationUnauthenticatedDecorator]
        [RestartHostDecorator]
        public OperationResult<bool> CheckForCabinetWithWorkspaces() {
            // The bool from the client becomes the payload of the OperationResult built by
            // CallServiceWithResult.
            return this.CallServiceWithResult(client => client.CheckForCabinetWithWorkspaces());
        }

        [TraceLogOnException(ActivityTrace = "ACTIVITY UpdateSuggestiveRecentLocation",
        IsErrorLoggingSuppressedOnExit = true,
        ComponentNames = "FILEEXPLORER",
        MinLevelForMethodLogging = 1,
        ActivityId = "activityId",
        LogInputValues = false)]
        [RestartHostDecorator]
        public void UpdateSuggestiveRecentLocation(RecentLocationStorageInfo recentLocationInfo, bool saveLocationWithProfile, string emailAddress) {
            CallService(client =>

            {
                // All three arguments go to the client unchanged, including the flag that chooses
                // whether the location is saved with the profile.
                client.UpdateSuggestiveRecentLocation(recentLocationInfo, saveLocationWithProfile, emailAddress);
            });
            // The message is pushed only after CallService has returned, so a subscriber that
            // reloads suggestive locations for this email address does so after the update call
            // has been made.
            GlobalEvents.Push(new ResetSuggestiveLocationsMessage(emailAddress));
        }

        [TraceLogOnException(ActivityTrace = "ACTIVITY DeleteSuggestedRecentLocation",
        IsErrorLoggingSuppressedOnExit = true,
        ComponentNames = "FILEEXPLORER",
        MinLevelForMethodLogging = 1,
        ActivityId = "activityId",
        LogInputValues = false)]
        [RestartHostDecorator]
        public void DeleteSuggestedRecentLocation(string id) {
            // Deleting a suggestion pushes no reset message, unlike the update above, so listeners
            // are not told about the change from here.
            CallService(client => { client.DeleteSuggestedRecentLocation(id); });
        }

        [TraceLogOnException(ActivityTrace = "ACTIVITY SetOfficialVersion",
        IsErrorLoggingSuppressedOnExit = true,
        ComponentNames = "FILEEXPLORER",
        MinLevelForMethodLogging = 1,
        ActivityId = "activityId",
        LogInputValues = false)]
        [OperationConnectionIssueDecorator]
        [OperationUnauthenticatedDecorator]
        [RestartHostDecorator]
        public OperationResult<NdDocumentStat> SetOfficialVersion(string id, int version) {
            // The returned NdDocumentStat describes the document after the given version number
            // has been set as official.
            return this.CallServiceWithResult(client => { return client.SetOfficialVersion(id, version); });
        }


        [TraceLogOnException(ActivityTrace = "ACTIVITY GetDocumentInfo",
        IsErrorLoggingSuppressedOnExit = true,
        ComponentNames = "FILEEXPLORER",
        MinLevelForMethodLogging = 1,
        ActivityId = "activityId",
        LogInputValues = false)]
        [OperationConnectionIssueDecorator]
        [OperationUnauthenticatedDecorator]
        [RestartHostDecorator]
        public OperationResult<DocumentInfo> GetDocumentInfo(string id,
            int? versionNumber = null,
            List<OptionalAttributes> optionalAttributes = null,
            bool isVersionSpecific = true,
            bool checkDocumentOrVersionIsDeleted = false,
            string operationId = null) {
            // Callers can omit the optional arguments. For example, GetDocumentInfo("x") sends a
            // null version number, null optional attributes, isVersionSpecific true and
            // checkDocumentOrVersionIsDeleted false to the client.
            return
                this.CallServiceWithResult(
                    client =>
                    client.GetDocumentInfo(id, versionNumber, optionalAttributes, isVersionSpecific,
                    checkDocumentOrVersionIsDeleted));
        }

        [TraceLogOnException(ActivityTrace = "ACTIVITY UpdateVersionInfo",
        IsErrorLoggingSuppressedOnExit = true,
        ComponentNames = "FILEEXPLORER",
        MinLevelForMethodLogging = 1,
        ActivityId = "activityId",
        LogInputValues = false)]
        [OperationConnectionIssueDecorator]
        [OperationUnauthenticatedDecorator]
        [RestartHostDecorator]
        public OperationResult<NdDocumentStat> UpdateVersionInfo(string documentId,
            int versionNumber,
            string description,
            string versionName = null) {
            // The version name defaults to null when omitted and is passed to the client together
            // with the description, so only the description is required for each update.
            return
                this.CallServiceWithResult(
                    client =>
                    client.UpdateVersionInfo(documentId, versionNumber, description, versionName));
        }

        [TraceLogOnException(ActivityTrace = "ACTIVITY Promote",
        IsErrorLoggingSuppressedOnExit = true,
        ComponentNames = "FILEEXPLORER",
        MinLevelForMethodLogging = 1,
        ActivityId = "activityId",
        LogInputValues = false)]
        [OperationConnectionIssueDecorator]
        [OperationUnauthenticatedDecorator]
        [RestartHostDecorator]
        public OperationResult<DocumentInfo> Promote(string id, int latestVersionNumber, List<OptionalAttributes> optionalAttributes = null) {
            // The caller supplies the latest version number, and the client's DocumentInfo comes
            // back wrapped. A null optionalAttributes list is passed through as it is.
            return this.CallServiceWithResult(client => client.Promote(id, latestVersionNumber, optionalAttributes));
        }


    }
}
