/*
 * Data contract extending StorageItemInfo with what the client holds about one document. This
 * covers permission flags, checkout details, profile attributes and permissions, cabinet and
 * repository ids, and status flags such as approved, signed, locked, on hold, archived and
 * deleted. It also covers DLP and MIP data, dates, size and containers. Every member carries
 * DataMember, so all of them are serialized.
 */
using ZentaNor.Client.Common.Contracts.Interfaces;
using ZentaNor.Rest.Contracts.Enums.V2;
using ZentaNor.Rest.Contracts.Models.V1;
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace ZentaNor.Client.Common.Contracts.Models
{
    [DataContract]
    public class DocumentInfo : StorageItemInfo
    {
        [DataMember]
        public bool HasAdminPermision { get; set; }

        [DataMember]
        public bool HasEditPermision { get; set; }

        [DataMember]
        public bool HasSharePermision { get; set; }

        [DataMember]
        public string CheckedoutByUserId { get; set; }

        [DataMember]
        public string CheckedoutComment { get; set; }

        [DataMember]
        public DateTime? CheckedoutDate { get; set; }

        [DataMember]
        public List<ProfileAttribute> ProfileAttributes { get; set; }

        [DataMember]
        public List<NdDocumentPermission> Permissions { get; set; }

        [DataMember]
        public string CabinetId { get; set; }

        [DataMember]
        public string Description { get; set; }

        [DataMember]
        public bool IsApproved { get; set; }

        [DataMember]
        public bool IsSigned { get; set; }

        [DataMember]
        public bool IsLockedVersion { get; set; }

        [DataMember]
        public bool IsOnHold { get; set; }

        [DataMember]
        public bool IsArchived { get; set; }

        /// <summary>
        /// This is a plain bool, unlike the nullable IsOfficialVersion in DocumentEchoInfo, so an
        /// unset value reads as false.
        /// </summary>
        [DataMember]
        public bool IsOfficialVersion { get; set; }

        [DataMember]
        public bool IsEcho { get; set; }

        [DataMember]
        public List<DlpRules> DLPRules { get; set; }

        [DataMember]
        public int DLPFlag { get; set; }

        [DataMember]
        public string RepositoryId { get; set; }

        /// <summary>
        /// Despite the plural name, this holds a single entry; the policy entries are in the list
        /// below.
        /// </summary>
        [DataMember]
        public DlpEntryInfo DlpClassificationInfoes { get; set; }

        [DataMember]
        public List<DlpEntryInfo> DlpPolicyInfoes { get; set; }

        [DataMember]
        public DateTime? CreatedDate { get; set; }

        [DataMember]
        public string ModifiedBy { get; set; }

        [DataMember]
        public DateTime? ModifiedDate { get; set; }

        [DataMember]
        public long Size { get; set; }

        [DataMember]
        public bool ContentServerSupported { get; set; }
        
        /// <summary>
        /// This is nullable, so unlike the other flags here it has three states: true, false and
        /// null.
        /// </summary>
        [DataMember]
        public bool? IsAclFrozen { get; set; }
        
        [DataMember]
        public bool IsDeleted { get; set; }
        
        [DataMember]
        public List<DocumentContainer> DocumentContainers { get; set; }

        [DataMember]
        public string MipPolicyName { get; set; }

        [DataMember]
        public int MipFlag { get; set; }
    }
}
