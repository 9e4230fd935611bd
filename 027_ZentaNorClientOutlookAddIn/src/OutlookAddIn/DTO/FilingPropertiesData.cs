using System.Collections.Generic;
using ZentaNor.Client.Common.Contracts.Models;

namespace ZentaNor.Client.OutlookAddIn.DTO
{
    /// <summary>
    /// Holder of various Ns-related data that is helpful during refiling operation.
    /// </summary>
    public class FilingPropertiesData
    {
        /// <summary>
        /// Entry id of item for which filing properties are obtained.
        /// </summary>
        public string ItemEntryId { get; set; }

        /// <summary>
        /// Cabinet ids labels used in location of the item for which filing properties are obtained.
        /// </summary>
        public List<string> CabinetIds { get; set; }

        /// <summary>
        /// Counter for how many iterations were made.
        /// </summary>
        public int CounterForSettingFilingProperties { get; set; }

        /// <summary>
        /// What is going to be changed in item for which filing properties are obtained.
        /// </summary>
        public IOutlookDocumentForSaving OutlookDocument { get; set; }

        /// <summary>
        /// Destinaton for which filing properties are obtained.
        /// </summary>
        public LocationModel Location { get; set; }

        /// <summary>
        /// Mapper between location and retained properties object for all locations.
        /// </summary>
        public Dictionary<LocationModel, RecentLocationStorageInfo> LocationsMapping { get; set; }
    }
}
