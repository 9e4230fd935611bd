using ZentaNor.Rest.Contracts.Enums.V2;
using ZentaNor.Rest.Contracts.Models;
using ZentaNor.Rest.Contracts.Models.V2;
using System.Collections.Generic;

namespace ZentaNor.Rest.Contracts.Controllers.V2
{
    /// <summary>
    /// V2 cabinet contract. skipCabinetInbox defaults to true, so GetCabinetFolders leaves out the
    /// cabinet inbox unless false is passed.
    /// </summary>
    public interface ICabinet
    {
        /// <summary>
        /// this method returns folders from the specified cabinet.
        /// </summary>
        /// <param name="parentCabinetId">id of cabinet</param>
        /// <param name="attributesToReturn">list of attributes to return</param>      
        /// <param name="skipCabinetInbox">skipCabinetInbox, true by default</param>  
        OperationResult<ListViewResponse> GetCabinetFolders(string parentCabinetId, IEnumerable<OptionalAttributes> attributesToReturn, bool skipCabinetInbox = true);
        /// <summary>
        /// Returns user groups
        /// </summary>
        /// <param name="cabinetId">cabinet id</param>
        OperationResult<UserGroup[]> GetUserGroups(string cabinetId);

        /// <summary>
        /// Returns the cabinet's default user groups together with their rights.
        /// </summary>
        OperationResult<UserGroupRights[]> GetCabinetDefaultUserGroups(string cabinetId);

        /// <summary>
        /// Ids stay strings like the rest of the API; the attribute only silences that analyzer
        /// rule.
        /// </summary>
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Design", "CA1054:Uri parameters should not be strings", Justification = "Most of the Apis return string IDs")]
        OperationResult<UpdateContinerAccessResult> SetContainerAcl(string cabinetId, string containerId, IEnumerable<Permission> acl);
    }
}
