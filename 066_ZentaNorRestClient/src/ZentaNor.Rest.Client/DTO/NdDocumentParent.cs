/*
 * Describes a document's parent container by id, envelope URL, its own parent's envelope URL, a
 * short type code and a name. It derives two values that aren't serialized.
 */
using System.Runtime.Serialization;

using ZentaNor.Rest.Client.Enums;
using NdDocumentParentType = ZentaNor.Rest.Contracts.Enums.V1.NdDocumentParentType;

namespace ZentaNor.Rest.Client.DTO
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
        /// Turns the envelope URL into an id by replacing every slash with a colon, e.g. "a/b/c"
        /// becomes "a:b:c". EnvUrl must be non-null or this throws.
        /// </summary>
        [IgnoreDataMember]
        public string EnvId => EnvUrl.Replace("/", ":");

        /// <summary>
        /// Returns the ParentType of the document
        /// </summary>
        [IgnoreDataMember]
        public NdDocumentParentType? ParentType
        {
            get
            {
                // Codes are matched case-sensitively: "fld" gives Folder, "wsp" Workspace and
                // "unk" Unknown. Anything else, including null or "FLD", gives null.
                switch (Type)
                {
                    case "fld":
                        {
                            return NdDocumentParentType.Folder;
                        }
                    case "wsp":
                        {
                            return NdDocumentParentType.Workspace;
                        }
                    case "unk":
                        {
                            return NdDocumentParentType.Unknown;
                        }
                    default:
                        {
                            return null;
                        }
                }
            }
        }
    }
}
