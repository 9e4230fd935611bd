using ZentaNor.Client.COM.Enums;
using ZentaNor.Client.Common.Contracts.Models;
using System.Collections.Generic;

namespace ZentaNor.Client.Presentation.ViewModels
{
    /// <summary>
    /// Represents cabinet search settings
    /// </summary>
    public class CabinetDisplaySettings
    {
        /// <summary>
        /// Id of the cabinet
        /// </summary>
        public string Id { get; set; }
        
        /// <summary>
        /// Name of the cabinet
        /// </summary>
        public string Name { get; set; }
        
        /// <summary>
        /// Repository id of the cabinet
        /// </summary>
        public string RepositoryId { get; set; }
        
        /// <summary>
        /// Repository name of the cabinet
        /// </summary>
        public string RepositoryName { get; set; }

        /// <summary>
        /// Storage types that can't be selected in the filters.
        /// </summary>
        public List<StorageItemType> ForbiddenContainerTypes { get; set; }

        /// <summary>
        /// Display rule for profile attributes.
        /// </summary>
        public ProfileAttributesPresence ProfileAttributesPresence { get; set; }
    }
}
