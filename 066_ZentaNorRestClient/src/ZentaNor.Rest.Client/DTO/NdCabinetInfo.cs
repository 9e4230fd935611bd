using System.Runtime.Serialization;

namespace ZentaNor.Rest.Client.DTO
{
    /// <summary>
    /// Cabinet summary. Members marked EmitDefaultValue = false are left out of the serialized
    /// output while they hold null.
    /// </summary>
    [DataContract]
    public class NdCabinetInfo
    {
        [DataMember(Name = "id")]
        public string Id { get; set; }

        [DataMember(Name = "name")]
        public string Name { get; set; }

        /// <summary>
        /// This is the plura display name of the cabinet e.g Matters, this property should be used when building UI which reference the workspace name
        /// </summary>
        [DataMember(Name = "wsAttrPluralName", EmitDefaultValue = false)]
        public string WorkspaceAttributePluralName { get; set; }

        /// <summary>
        /// Gets the workspaces attribute number
        /// </summary>
        [DataMember(Name = "wsAttrNum")]
        public int WorkspaceAttributeID { get; set; }

        [DataMember(Name = "repositoryId")]
        public string RepositoryId { get; set; }

        [DataMember(Name = "repositoryName")]
        public string RepositoryName { get; set; }

        /// <summary>
        /// A null LogoUri is not written when this object is serialized.
        /// </summary>
        [DataMember(Name = "logoUri", EmitDefaultValue = false)]
        public string LogoUri { get; set; }
    }
}
