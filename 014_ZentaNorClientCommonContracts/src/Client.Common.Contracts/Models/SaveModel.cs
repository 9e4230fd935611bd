namespace ZentaNor.Client.Common.Contracts.Models
{
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.ComponentModel.DataAnnotations;
    using System.Runtime.Serialization;
    using ZentaNor.Client.Common.Contracts.Enums;
    using ZentaNor.Client.Common.Contracts.Properties;

    /// <summary>
    /// Carries one save request across serialization. Members of SaveModelBase serialize because it
    /// is also a DataContract.
    /// </summary>
    [DataContract]
    public class SaveModel : SaveModelBase
    {
        [DataMember]
        public DocumentInfo SelectedItemModel { get; set; }

        [DataMember]
        public DocumentEchoInfo DocumentEchoInfo { get; set; }

        /// <summary>
        /// Validation reports a missing name using the Resources "EmptyField" text and the display
        /// name "File Name".
        /// </summary>
        [DataMember]
        [DisplayName("File Name")]
        [Required(ErrorMessageResourceType = typeof(Resources), ErrorMessageResourceName = "EmptyField")]
        public string FileName { get; set; }

        [DataMember]
        public string OriginalDocumentName { get; set; }

        [DataMember]
        public DocumentTypeFilterItem SelectedExtension { get; set; }

        [DataMember]
        public string VersionDescription { get; set; }

        [DataMember]
        public string VersionName { get; set; }

        [DataMember]
        public bool IsNewVersion { get; set; }

        [DataMember]
        public bool IsSubVersion { get; set; }

        [DataMember]
        public bool IsNew { get; set; }

        [DataMember]
        public bool IsOfficialVersion { get; set; }

        [DataMember]
        public string ClientId { get; set; }

        [DataMember]
        public string ClientSecret { get; set; }

        /// <summary>
        /// Nullable so that "no answer given" stays distinct from any OverwriteConfirmationResult
        /// value.
        /// </summary>
        [DataMember]
        public OverwriteConfirmationResult? OverwriteConfirmationAnswer { get; set; }

        [DataMember]
        public string LocationPath { get; set; }

        [DataMember]
        public bool ForceShowProfileAttributes { get; set; }

        [DataMember]
        public string InitialFileName { get; set; }


        /// <summary>
        /// Gets or sets a value indicating whether this <see cref="SaveModel"/> is readonly.
        /// </summary>
        [DataMember]
        public bool IsReadOnly { get; set; }


        /// <summary>
        /// Gets or sets a value indicating whether this <see cref="SaveModel"/> is suitable for
        /// adding documents to a recent list.
        /// </summary>
        [DataMember]
        public bool? AddToRecent { get; set; }

        /// <summary>
        /// Additional data needed to perform node comparison.
        /// </summary>
        [DataMember]
        public CompareDocumentsData CompareDocumentsData { get; set; }

        [DataMember]
        public bool ForceInitialAttributesProfiling { get; set; }

        /// <summary>
        /// Flag is set this document is a new document built from another document, as a copy, not as a new version of the original document.
        /// </summary>
        [DataMember]
        public bool IsNewCopy { get; set; }

        /// <summary>
        /// Id of the original document this new document is based on.
        /// </summary>
        [DataMember]
        public string OriginalDocumentId { get; set; }

        /// <summary>
        /// Identifier of the original document this new document is based on.
        /// </summary>
        [DataMember]
        public string OriginalDocumentIdentifier { get; set; }

        /// <summary>
        /// Version of the original document before the new document (copy) is saved in DMS.
        /// </summary>
        [DataMember]
        public int? OriginalDocumentVersion { get; set; }

        /// <summary>
        /// Version label of the original document before the new document (copy) is saved in DMS.
        /// </summary>
        [DataMember]
        public string OriginalDocumentVersionLabel { get; set; }

        /// <summary>
        /// Official version of the original document before the new document (copy) is saved in DMS.
        /// </summary>
        [DataMember]
        public int? OriginalDocumentOfficialVersion { get; set; }

        /// <summary>
        /// Indicates whether bookmarks should be created.
        /// </summary>
        [DataMember]
        public bool CreateBookmarks { get; set; }

        /// <summary>
        /// Type of bookmark.
        /// </summary>
        [DataMember]
        public BookmarksType BookmarksType { get; set; }

        /// <summary>
        /// Indicates whether selected profile attributes is allowed.
        /// </summary>
        [DataMember]
        public bool? AllowClosedAttributes { get; set; }
    }

    /// <summary>
    /// The derived class depends on this attribute for the base members to be written.
    /// </summary>
    [DataContract]
    public abstract class SaveModelBase
    {
        [DataMember]
        public List<ProfileAttribute> ProfileAttributes { get; set; }

        [DataMember]
        public List<ZentaNor.Rest.Contracts.Models.V1.NdDocumentPermission> Permissions { get; set; }

        [DataMember]
        public bool? FreezeAcl { get; set; }

        [DataMember]
        public string ParentCabinetId { get; set; }

        /// <summary>
        /// Not serialized, so it is null after a round trip and must be set again by the receiver.
        /// </summary>
        [IgnoreDataMember]
        public CabinetMetadata CurrentCabinet { get; set; }

        [DataMember]
        [DisplayName("Location")]
        public StorageItemInfo SelectedDirectoryModel { get; set; }

        [DataMember]
        public string FilingContainerId { get; set; }

        /// <summary>
        /// Kept separate from FilingContainerId, so the two must not be assumed to match.
        /// </summary>
        [DataMember]
        public string OverwriteAsNewDocumentContainerContainerId { get; set; }

        [DataMember]
        public bool IsCabinetDestination { get; set; }

        [DataMember]
        public string ParentWorkspaceId { get; set; }

        [DataMember]
        public CabinetInfo CabinetInfo { get; set; }
    }
}
