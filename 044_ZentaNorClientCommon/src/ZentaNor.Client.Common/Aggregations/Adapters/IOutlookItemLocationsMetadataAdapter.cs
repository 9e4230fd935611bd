/*
 * Saves, reads and deletes the LocationModel list for an email, each call keyed by an email id
 * together with a user id; reads return an ObtainEmailLocationsResult rather than the list itself.
 */
using System.Collections.Generic;
using ZentaNor.Client.Common.Models;

namespace ZentaNor.Client.Common.Interfaces
{
    public interface IOutlookItemLocationsMetadataAdapter
    {
        void SaveEmailLocationsMetadata(string emailId, List<LocationModel> locationsMetadata, string userId);

        ObtainEmailLocationsResult GetEmailLocationsMetadata(string emailId, string userId);

        void DeleteEmailLocationsMetadata(string emailId, string userId);
    }
}
