/*
 * Maps a cabinet row, identified by an "NG-" code, to its repository, credentials, two kinds of
 * sync-status rows, settings and ACL entries. Settings is a complex type whose columns live in the
 * cabinet row, so the constructor creates it up front. The navigation collections stay null until
 * EF or a caller fills them.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using ZentaNor.LDService.Persistence.LdServiceStorageContext.Models.Attributes;

namespace ZentaNor.LDService.Persistence.LdServiceStorageContext.Models
{
    public class Cabinet : IObjectWithUpdated
    {
        #region -- constructors --

        /// <summary>
        /// EF6 requires complex-type properties to be non-null when saving, so every new Cabinet
        /// starts with default settings.
        /// </summary>
        public Cabinet()
        {
            Settings = new CabinetSettings();
        }

        #endregion //-- constructors --

        #region -- properties --

        /// <summary>
        /// "NG-" plus eight alphanumerics is 3 + 8 = 11 characters, which matches FixedLength(11).
        /// </summary>
        [Key]
        [FixedLength(11)]
        [RegularExpression(@"^NG-[a-zA-Z0-9]{8}$")]
        [IsUnicode(false)]
        public string Id { get; set; }

        /// <summary>
        /// Uses the "CA-" prefix and the same 11-character length, and serves as the foreign key
        /// for the Repository navigation.
        /// </summary>
        [FixedLength(11)]
        [RegularExpression(@"^CA-[a-zA-Z0-9]{8}$")]
        [IsUnicode(false)]
        public string RepositoryId { get; set; }

        [StringLength(64)]
        [Required]
        public string Name { get; set; }

        public int WorkspaceAttributeId { get; set; }

        [StringLength(512)]
        public string WorkspaceAttributePluralName { get; set; }

        public long SyncMod { get; set; }

        public long PurgedServermod { get; set; }
        
        public CabinetSettings Settings { get; set; }

        /// <summary>
        /// Both status links are nullable, so a cabinet row may point at no status rows.
        /// CredentialsId is a non-nullable int, which makes the Credentials link required.
        /// </summary>
        public long? SyncStatusId { get; set; }

        public long? RawSyncStatusId { get; set; }

        public int CredentialsId { get; set; }
        
        public bool IsDeleting { get; set; }
        
        public bool IsRemoved { get; set; }
        
        /// <summary>
        /// datetime2 accepts DateTime.MinValue, which lies before the 1753 start of SQL datetime,
        /// so an unset UpdatedUtc still saves.
        /// </summary>
        [Column(TypeName = "datetime2")]
        [Required]
        public DateTime UpdatedUtc { get; set; }

        #endregion //  -- properties --
        #region -- navigation properties --

        [ForeignKey("RepositoryId")]
        public virtual Repository Repository { get; set; }

        [ForeignKey("SyncStatusId")]
        public virtual CabinetSyncStatus SyncStatus { get; set; }

        [ForeignKey("RawSyncStatusId")]
        public virtual CabinetRawSyncStatus RawSyncStatus { get; set; }

        [ForeignKey("CredentialsId")]
        public virtual Credentials Credentials { get; set; }

        /// <summary>
        /// The navigations are virtual so EF can override them in lazy-loading proxies.
        /// </summary>
        public virtual ICollection<ProfileAttributeDefinition> ProfileAttributeDefinitions { get; set; }

        public virtual ICollection<CabinetAcl> Acl { get; set; }

        #endregion // --  navigation properties --


        /// <summary>
        /// Yields, for example, "Cabinet::NG-Ab12Cd34::Finance"; a null Id or Name concatenates as
        /// an empty string.
        /// </summary>
        public override string ToString()
        {
            return "Cabinet::" + Id + "::" + Name;
        }
    }
}
