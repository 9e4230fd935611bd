using System.Collections.Generic;
using ZentaNor.Client.Common.Contracts.Models;

namespace ZentaNor.Client.Common.Contracts.Interfaces
{
    /// <summary>
    /// Provides access to persist and retrieve metadata for emails
    /// </summary>
    public interface IOutlookItemLocationsMetadataAdapter
    {
        /// <summary>
        /// Saves filing location information for the specified email
        /// </summary>
        /// <param name="emailId">Identity of the email</param>
        /// <param name="locationsMetadata">List of locations for the current email</param>
        /// <param name="userId">User Id of the current user</param>
        /// <param name="treatAsOutgoing">Value defining whether the email was sent by the current user or not</param>
        void SaveEmailLocationsMetadata(string emailId, List<LocationModel> locationsMetadata, string userId, bool treatAsOutgoing);
        
        /// <summary>
        /// Gets persisted information about filing locations for the specified email and user
        /// </summary>
        /// <param name="emailId">Identity of the email</param>
        /// <param name="userId">User Id of the current user</param>
        ObtainEmailLocationsResult GetEmailLocationsMetadata(string emailId, string userId);

        /// <summary>
        /// Deletes persisted information about filing locations for the specified email and user
        /// </summary>
        /// <param name="emailId">Identity of the email</param>
        /// <param name="userId">User Id of the current user</param>
        void DeleteEmailLocationsMetadata(string emailId, string userId);

        /// <summary>
        /// Gets ids of emails with saved filling locations 
        /// </summary>
        /// <param name="userId">User Id of the current user</param>
        /// <returns>List of ids</returns>
        List<string> GetIdsOfEmailsToSave(string userId);
    }
}
