/*
 * Data-contract description of a cabinet: its name, repository, identifier, options, admin type,
 * and its workspace, logo, version-scheme and folder display settings.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;
using ZentaNor.Rest.Contracts.Enums.V2;

namespace ZentaNor.Rest.Contracts.Models.V2
{
	[DataContract]
    public class CabinetInformation
    {
        [DataMember]
        public string Name { get; set; }

        [DataMember]
        public string RepositoryName { get; set; }

        [DataMember]
        public string Guid { get; set; }

        [DataMember]
        public CabinetOptions Options { get; set; }

        /// <summary>
        /// Nullable so that an absent value stays distinct from false.
        /// </summary>
        [DataMember]
        public bool? DefaultCabinet { get; set; }

        [DataMember]
        public string WorkSpacePluralName { get; set; }

        [DataMember]
        public int WorkspaceAttribute { get; set; }

        [DataMember]
        public List<int> CustomAttributes { get; set; }

        [DataMember]
        public CabinetAdminType AdminType { get; set; }

        [DataMember]
        public string WorkspaceNameFormat { get; set; }

        [DataMember]
        public bool IsCollaborationSpaceEnabled { get; set; }

        /// <summary>
        /// Also nullable; null means the value was not supplied.
        /// </summary>
        [DataMember]
        public bool? IsExternalHasAccessToWorkspaces { get; set; }

        [DataMember]
        public string Logo { get; set; }

        [DataMember]
        public string VersionScheme { get; set; }

        [DataMember]
        public bool HideFoldersNode { get; set; }

        /// <summary>
        /// Serialized as closedAttributeFiling rather than under the property's own name.
        /// </summary>
        [DataMember(Name = "closedAttributeFiling")]
        public ClosedAttributeFilingSettings ClosedAttributeFilingSettings { get; set; }
    }
}
