using System.Collections.Generic;
using ZentaNor.Client.Common.Contracts.Models;
using ZentaNor.Rest.Contracts.Models.V1;

namespace ZentaNor.Client.Presentation.Infrastructure
{
    /// <summary>
    /// What a save or selection dialog loads for the chosen location: its cabinet, the cabinet's settings, the profile
    /// attributes to fill and the profile templates that may fill them.
    /// </summary>
    public class LoadLocationMetadataResult
    {
        public LoadLocationMetadataResult(CabinetInfo locationCabinetInfo, CabinetMetadata locationCabinetMetadata, NdCabinetSettings cabinetSettings,
            List<ProfileAttribute> locationProfile, DocumentInfo documentInfo = null, bool allowClosedAttributes = false)
        {
            LocationCabinetInfo = locationCabinetInfo;
            LocationCabinetMetadata = locationCabinetMetadata;
            LocationCabinetSettings = cabinetSettings;
            LocationProfile = locationProfile;
            DocumentInfo = documentInfo;
            AllowClosedAttributes = allowClosedAttributes;
        }

        public CabinetInfo LocationCabinetInfo { get; }

        public CabinetMetadata LocationCabinetMetadata { get; }

        public NdCabinetSettings LocationCabinetSettings { get; }

        public List<ProfileAttribute> LocationProfile { get; }

        /// <summary>Gets the document whose profile is edited (null for a new document).</summary>
        public DocumentInfo DocumentInfo { get; }

        /// <summary>Gets whether documents may be filed with attribute values that are closed.</summary>
        public bool AllowClosedAttributes { get; }

        public List<NdProfileTemplate> ProfileTemplates { get; set; }

        public NdProfileTemplate DefaultProfileTemplate { get; set; }
    }
}
