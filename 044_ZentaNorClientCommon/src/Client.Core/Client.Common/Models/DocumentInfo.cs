/*
 * Serializable description of a server document as seen by the client. It extends StorageItemInfo
 * with checkout data, profile attributes, permission entries and status flags, and derives two
 * permission checks from the Permissions list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using ZentaNor.Rest.Client.DTO;

namespace ZentaNor.Client.Common.Models
{
    [DataContract]
    public class DocumentInfo : StorageItemInfo
    {
        /// <summary>
        /// Does user have Admin.Control
        /// </summary>
        [DataMember]
        public bool HasAdminPermision { get; set; }

        [DataMember]
        public string CheckedoutByUserId { get; set; }

        [DataMember]
        public string CheckedoutComment { get; set; }

        [DataMember]
        public DateTime? CheckedoutDate { get; set; }

        /// <summary>
        /// Document profile
        /// </summary>
        [DataMember]
        public List<ProfileAttribute> ProfileAttributes { get; set; }

        /// <summary>
        /// User's Permission to document
        /// </summary>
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
        public bool IsOfficialVersion { get; set; }

        [DataMember]
        public bool IsEcho { get; set; }

        /// <summary>
        /// Both checks scan the permission entries and need Permissions to be non-null. An empty
        /// list makes the document view-only and forbids renaming. Renaming needs an entry with
        /// Edit or Administer, so an Administer-only user can rename a document that counts as
        /// view-only.
        /// </summary>
        public bool IsForViewingOnly() => !Permissions.Any(p => p.Edit);
        public bool IsRenamingAllowed() => Permissions.Any(p => p.Edit) || Permissions.Any(p => p.Administer);
    }
}
