/*
 * Full document record as returned in lists and home sections. It combines ids and number with
 * standard, status, source, email and miscellaneous details, plus custom attributes, permissions,
 * versions, attachments, sync, checkout and lock state. It also carries locations, ancestors,
 * container details, previous content, a checksum, and data classification and DLP policy
 * information.
 */
using System.Collections.Generic;

namespace ZentaNor.Rest.Contracts.Models.V2
{
	public class DocumentModel
    {
        public DataClassificationInfo DataClassificationInfo { get; set; }

        public DlpPolicyInfoSet DlpPolicies { get; set; }

        public string DocId { get; set; }
        public string EnvId { get; set; }
        public int DocNum { get; set; }
        /// <summary>
        /// Nullable, so a record can come back without a version number.
        /// </summary>
        public int? Version { get; set; }
        public string Subdocument { get; set; }
        public string WopiSrc { get; set; }
        public StandardAttributes Attributes { get; set; }
        public StatusAttributes Status { get; set; }
        public SourceInformation Source { get; set; }
        public EmailInformation Email { get; set; }
        public MiscellaneousInformation Misc { get; set; }
        public IList<CustomAttribute> CustomAttributes { get; set; }
        public PermissionsModel Permissions { get; set; }
        public VersionsModel Versions { get; set; }
        public AttachmentList DocumentAttachments { get; set; }
        public Synchronization Sync { get; set; }
        public CheckOutInformation CheckedOut { get; set; }
        public LockInfoModel LockDocument { get; set; }
        public LocationsModel Locations { get; set; }
        public IList<BasicContainerInformation> Ancestors { get; set; }
        public ContainerModel Container { get; set; }
        /// <summary>
        /// Rollback entries for earlier content.
        /// </summary>
        public IEnumerable<RollbackInformation> PreviousContent { get; set; }
        /// <summary>
        /// Checksum is read together with ChecksumAlgorithm, which names how it was computed.
        /// </summary>
        public string Checksum { get; set; }
        public string ChecksumAlgorithm { get; set; }
    }
}
