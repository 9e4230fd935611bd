/*
 * Reads and updates two kinds of recent locations. One is a common list; the other is suggestive
 * entries keyed by email address, with retained profile attributes and the last suggested
 * workspace for each address.
 */
using System.Collections.Generic;

using ZentaNor.Client.Common.Contracts.Models;
using ZentaNor.Rest.Contracts.Models;
using ZentaNor.Rest.Contracts.Models.V1;

namespace ZentaNor.Client.Common.Contracts.Interfaces
{
    public interface IRecentLocationsAdapter
    {
        OperationResult<List<RecentLocationStorageInfo>> GetCommonRecentLocations();
        /// <summary>
        /// operationId defaults to null, so it may be omitted.
        /// </summary>
        void UpdateCommonRecentLocation(RecentLocationStorageInfo item, string operationId = null);
        void RemoveRecentLocationFromRecents(string id);

        // Suggestive Recent
        OperationResult<List<RecentLocationStorageInfo>> GetSuggestiveRecentLocationsForEmailAddress(string emailAddress);
        void UpdateSuggestiveRecentLocation(RecentLocationStorageInfo recentLocationInfo, bool saveLocationWithProfile, string emailAddress);
        OperationResult<NdProfileTemplate> GetLocationRetainedAttributes(string emailAddress, string locationId);
        /// <summary>
        /// Takes workspace attribute values and a cabinet id besides the email address, and wraps
        /// the result in OperationResult like the other reads.
        /// </summary>
        OperationResult<RecentLocationStorageInfo> GetLastSuggestedWorkspace(string emailAddress, List<ProfileAttributeValue> workspaceAttributes, string cabinetId);
    }
}
