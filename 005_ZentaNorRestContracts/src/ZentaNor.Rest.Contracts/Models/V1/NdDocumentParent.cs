/*
 * Describes a document's parent container: its id, envelope URL, the parent's URL, a short type
 * code and a name. Two computed, unserialized properties derive a colon-separated id from EnvUrl
 * and map the type code to NdDocumentParentType.
 */
using System.Runtime.Serialization;

using ZentaNor.Rest.Contracts.Enums.V1;

namespace ZentaNor.Rest.Contracts.Models.V1
{
    [DataContract]
    public class NdDocumentParent
    {
        [DataMember(Name = "id")]
        public string Id { get; set; }

        [DataMember(Name = "envUrl")]
        public string EnvUrl { get; set; }

        [DataMember(Name = "parentEnvUrl")]
        public string ParentEnvUrl { get; set; }

        [DataMember(Name = "type")]
        public string Type { get; set; }

        [DataMember(Name = "name")]
        public string Name { get; set; }

        /// <summary>
        /// Replaces every slash with a colon, so "a/b/c" becomes "a:b:c". Throws
        /// NullReferenceException when EnvUrl is null.
        /// </summary>
        [IgnoreDataMember]
        public string EnvId => EnvUrl.Replace("/", ":");

        [IgnoreDataMember]
        public NdDocumentParentType? ParentType
        {
            get
            {
                // Matching is exact and case-sensitive. Unrecognized or null codes return null,
                // which differs from "unk" mapping to Unknown.
                switch (Type)
                {
                    case "fld":
                        return NdDocumentParentType.Folder;
                    case "wsp":
                        return NdDocumentParentType.Workspace;
                    case "cs":
                        return NdDocumentParentType.CollaborationSpace;
                    case "unk":
                        return NdDocumentParentType.Unknown;
                    default:
                        return null;
                }
            }
        }
    }
}
