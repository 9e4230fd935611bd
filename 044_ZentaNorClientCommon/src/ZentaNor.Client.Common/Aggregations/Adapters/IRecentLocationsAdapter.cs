/*
 * Reads and updates recent locations as RecentLocationStorageInfo items, both in a common list and
 * in lists kept per email address. Reads come wrapped in OperationResult, while updates and
 * removal return nothing.
 */
using ZentaNor.Client.Common.Models;
using ZentaNor.Rest.Client;
using ZentaNor.Rest.Client.DTO;
using System.Collections.Generic;

namespace ZentaNor.Client.Common.Interfaces
{
    public interface IRecentLocationsAdapter
    {
        OperationResult<List<RecentLocationStorageInfo>> GetCommonRecentLocations();

        /// <summary>
        /// operationId is optional and defaults to null.
        /// </summary>
        void UpdateCommonRecentLocation(RecentLocationStorageInfo item, string operationId = null);

        void RemoveRecentLocationFromRecents(string id);

        OperationResult<List<RecentLocationStorageInfo>> GetSuggestiveRecentLocationsForEmailAddress(string emailAddress);

        void UpdateSuggestiveRecentLocation(RecentLocationStorageInfo recentLocationInfo, string emailAddress);

        OperationResult<NdProfileTemplate> GetLocationRetainedAttributes(string emailAddress, string locationId);

        /// <summary>
        /// The lookup combines an email address, the workspace attribute values and a cabinet id.
        /// </summary>
        OperationResult<RecentLocationStorageInfo> GetLastSuggestedWorkspace(string emailAddress, List<ProfileAttributeValue> workspaceAttributes, string cabinetId);
    }
}
