/*
 * Extends the short cabinet metadata with the cabinet's security and profile templates. Both are
 * serialized as data contract members.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;
using ZentaNor.Rest.Contracts.Models.V1;
using NdSecurityTemplate = ZentaNor.Rest.Client.DTO.NdSecurityTemplate;

namespace ZentaNor.Client.Common.Contracts.Models
{
    [DataContract]
    public class CabinetMetadata : ShortCabinetMetadata
    {
        /// <summary>
        /// By default, filing in workspaces is allowed and foldering is not forced.
        /// </summary>
        public CabinetMetadata()
        {
            AllowFileInWorkspaces = true;
            ForceFoldering = false;
        }

        /// <summary>
        /// Copies only AllowFileInWorkspaces, Id and ForceFoldering, so the template collections
        /// stay null. The argument must not be null.
        /// </summary>
        public CabinetMetadata(ShortCabinetMetadata shortCabinetMetadata)
        {
            AllowFileInWorkspaces = shortCabinetMetadata.AllowFileInWorkspaces;
            Id = shortCabinetMetadata.Id;
            ForceFoldering = shortCabinetMetadata.ForceFoldering;
        }

        [DataMember]
        public ICollection<NdSecurityTemplate> SecurityTemplates { get; set; }

        [DataMember]
        public ICollection<NdProfileTemplate> ProfileTemplates { get; set; }
    }
}
