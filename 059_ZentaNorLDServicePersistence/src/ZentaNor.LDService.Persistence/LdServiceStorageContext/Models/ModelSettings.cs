/*
 * Entity and helper types for the service's configuration and identity data. They cover a
 * key/value table for settings and another for cache, stored credentials and host settings whose
 * secrets are kept encrypted, repository metadata with its attribute definitions, groups, members
 * and users, and service users with claim lists. Each secret-bearing class keeps the ciphertext in
 * the mapped or serialized property and exposes a plaintext property that calls
 * EncryptionProvider.Default on every read and write. Claim lists are converted to and from JSON
 * through UserClaimsList.Serialized, and ModelExtensions compares service users by value.
 */
using ZentaNor.LDService.Common.Encryption;
using ZentaNor.LDService.Common.Enums;
using ZentaNor.LDService.Common.Security;
using ZentaNor.LDService.Persistence.LdServiceStorageContext.Models.Attributes;
using ZentaNor.LDService.Persistence.LdServiceStorageContext.Models.Enums;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using System.Linq;
using static Newtonsoft.Json.JsonConvert;

namespace ZentaNor.LDService.Persistence.LdServiceStorageContext.Models
{
    /// <summary>
    /// Settings are rows keyed by these constant names. Each constant's value equals its own name,
    /// so code can look up a row through the constant instead of a repeated literal.
    /// </summary>
    public class ServiceSetting : KeyValueBase
    {
        public const string StorageLocation = "StorageLocation";
        public const string DashboardUri = "DashboardUri";
        public const string Smtp = "Smtp";

        public const string IsSynchronizationPaused = "IsSynchronizationPaused";

        public const string WorkersCount = "WorkersCount";
        public const string SyncFrequency = "SyncFrequency";
        public const string SyncStartTime = "SyncStartTime";

        public const string EmailNotificationStartTime = "EmailNotificationStartTime";

        public const string SyncUsersAndGroupsFrequency = "SyncUsersAndGroupsFrequency";
        public const string SyncUsersAndGroupsStartTime = "SyncUsersAndGroupsStartTime";

        public const string SyncLookupFrequency = "SyncLookupFrequency";
        public const string SyncLookupStartTime = "SyncLookupStartTime";

        public const string SyncSessionsRetentionPolicy = "SyncSessionsRetentionPolicy";
        public const string LogsRetentionPolicy = "LogsRetentionPolicy";


        public const string EmailNotificationsEnabled = "EmailNotificationsEnabled";

        public const string GlobalFilters = "GlobalFilters";
        public const string ProxySettings = "ProxySettings";
        public const string LogsCleaningScheduleTime = "LogsCleaningScheduleTime";
        public const string SyncSessionCleaningScheduleTime = "SyncSessionCleaningScheduleTime";

        public const string ShouldRepopulateFailedJobsTrackerOnStart = "ShouldRepopulateFailedJobsTrackerOnStart";
        public const string ShouldCheckForDocumentDuplicatesOnStart = "ShouldCheckForDocumentDuplicatesOnStart";
        public const string LogsRetentionJobEnabled = "LogsRetentionJobEnabled";
        public const string ShouldStartDeleteFlexstoreVersionsContentJob = "ShouldStartDeleteFlexstoreVersionsContentJob";
        public const string ShouldRepopulateCabinetsForRawSyncOnStart = "ShouldRepopulateCabinetsForRawSyncOnStart";
    }

    /// <summary>
    /// Same key/value shape as ServiceSetting but kept in its own entity set, with no predefined
    /// keys.
    /// </summary>
    public class ServiceCache : KeyValueBase { }

    /// <summary>
    /// The string key, up to 100 characters, is the primary key, so each key appears at most once
    /// per table. Value is required, and UpdatedUtc is stored as datetime2.
    /// </summary>
    public abstract class KeyValueBase : IObjectWithUpdated
    {
        [Key, MaxLength(100)]
        public string Key { get; set; }

        [Required]
        public string Value { get; set; }

        [Required, Column(TypeName = "datetime2")]
        public DateTime UpdatedUtc { get; set; }
    }

    public class Credentials : IObjectWithUpdated
    {
        [Key, DatabaseGenerated(DatabaseGeneratedOption.Identity)]
        public int Id { get; set; }

        [StringLength(40)] public string Name { get; set; }

        /// <summary>
        /// Non-Unicode with 63 characters, the same column shape as User.Id.
        /// </summary>
        [IsUnicode(false), StringLength(63)] public string UserGuid { get; set; }

        [StringLength(512)] public string UserEmail { get; set; }

        public string UserDisplayName { get; set; }

        [StringLength(512)] public string UserSortLookupBy { get; set; }
        [StringLength(512)] public string UserOrganization { get; set; }

        /// <summary>
        /// Only the ciphertext is mapped. The column keeps the name RefreshToken, and the 512 limit
        /// applies to the encrypted text, not to the plain token.
        /// </summary>
        [IsUnicode(false), StringLength(512), Column("RefreshToken")] public string RefreshTokenEncrypted { get; set; }

        [IsUnicode(false), StringLength(1024), Column("AccessToken")] public string AccessTokenEncrypted { get; set; }

        [NotMapped]
        public string RefreshToken
        {
            // Each read decrypts again; nothing is cached.
            get => EncryptionProvider.Default.Decrypt(RefreshTokenEncrypted);
            set
            {
                RefreshTokenEncrypted = EncryptionProvider.Default.Encrypt(value);
                // Assigning through this property stamps the refresh time. Writing
                // RefreshTokenEncrypted directly skips the stamp, and the AccessToken setter below
                // has no stamp at all.
                RefreshTokenUpdatedUtc = DateTime.UtcNow;
            }
        }
        [NotMapped] public string AccessToken { get => EncryptionProvider.Default.Decrypt(AccessTokenEncrypted); set => AccessTokenEncrypted = EncryptionProvider.Default.Encrypt(value); }

        [Required, Column(TypeName = "datetime2")]
        public DateTime RefreshTokenUpdatedUtc { get; set; }

        [Required, IsUnicode(false), StringLength(512)]
        public string TokenType { get; set; }


        public bool IsInvalidRefreshToken { get; set; }

        public bool IsRemoved { get; set; }

        /// <summary>
        /// A refresh token counts as usable only while the record is neither removed nor flagged
        /// invalid. For example, IsRemoved false with IsInvalidRefreshToken true gives false.
        /// </summary>
        public bool HasValidRefreshToken => !IsRemoved && !IsInvalidRefreshToken;

        /// <summary>
        /// Non-nullable int, so every credential must point at a HostSettings row through the
        /// foreign key below.
        /// </summary>
        public int HostSettingsId { get; set; }

        [ForeignKey(nameof(HostSettingsId))] public virtual HostSettings HostSettings { get; set; }

        [Required, Column(TypeName = "datetime2")]
        public DateTime UpdatedUtc { get; set; }

        public virtual ICollection<Cabinet> Cabinets { get; set; }

        public override string ToString() => $"Credentials::{Id}::{Name}";
    }

    /// <summary>
    /// One host configuration; many Credentials rows refer to it through HostSettingsId.
    /// </summary>
    public class HostSettings
    {
        [Key, DatabaseGenerated(DatabaseGeneratedOption.Identity)]
        public int Id { get; set; }

        [StringLength(40)]
        public string Name { get; set; }

        [Required, FixedLength(11)] public string ClientId { get; set; }

        [Required, StringLength(256), Column("ClientSecret")]
        public string ClientSecretEncrypted { get; set; }

        /// <summary>
        /// The plaintext is never stored; each read decrypts the mapped ClientSecret column value
        /// and each write encrypts into it.
        /// </summary>
        [NotMapped, Required]
        public string ClientSecret { get => EncryptionProvider.Default.Decrypt(ClientSecretEncrypted); set => ClientSecretEncrypted = EncryptionProvider.Default.Encrypt(value); }

        [Required, StringLength(256)]
        public string HostName { get; set; }

        [Required, StringLength(256)]
        public string RedirectUrl { get; set; }

        public virtual ICollection<Credentials> Credentials { get; set; }

        public override string ToString() => $"{nameof(HostSettings)}::{Id}::{Name}";
    }

    public class ProfileAttributeDefinition : IObjectWithUpdated
    {
        /// <summary>
        /// Name of the composite unique index. Its Order values put AttributeId first and
        /// RepositoryId second, so an attribute id may appear only once per repository. For
        /// example, (5, repo A) and (5, repo B) may coexist, but two rows of (5, repo A) may not.
        /// </summary>
        private const string DefinitionRepositoryAttributeUniqueIndex = "IU_RepositoryAttributeId";

        [Key, DatabaseGenerated(DatabaseGeneratedOption.Identity)]
        public int Id { get; set; }

        /// <summary>
        /// Besides its part in the composite index, RepositoryId gets its own non-unique index.
        /// "CA-" plus 8 alphanumerics is 11 characters, matching the fixed length.
        /// </summary>
        [Index, Index(DefinitionRepositoryAttributeUniqueIndex, IsUnique = true, Order = 1), IsUnicode(false), FixedLength(11), RegularExpression("^CA-[a-zA-Z0-9]{8}$")]
        public string RepositoryId { get; set; }

        [Required, Index(DefinitionRepositoryAttributeUniqueIndex, IsUnique = true, Order = 0)]
        public int AttributeId { get; set; }

        public string Name { get; set; }

        [Required] public ProfileAttributeType Type { get; set; }

        public bool AllowPunctuation { get; set; }

        public bool BaseSecurity { get; set; }

        public int DefaultSource { get; set; }

        public bool ForceUppercase { get; set; }

        public bool HideLookup { get; set; }

        public int? Linked { get; set; }

        public int MaxLength { get; set; }

        public int PadToLength { get; set; }

        public bool PromptIfEmpty { get; set; }

        public bool UseLookup { get; set; }

        public bool AllowMultipleValues { get; set; }

        [Required, Column(TypeName = "datetime2")]
        public DateTime UpdatedUtc { get; set; }


        public virtual LookupSyncSession SyncSession { get; set; }

        [ForeignKey(nameof(RepositoryId))] public virtual Repository Repository { get; set; }

        public virtual ICollection<Cabinet> Cabinets { get; set; }
        public virtual ICollection<Lookup> Lookups { get; set; }

        public override string ToString() => $"{nameof(ProfileAttributeDefinition)}::{RepositoryId}::{AttributeId}";
    }

    public class Repository : IObjectWithUpdated
    {
        /// <summary>
        /// The key follows the same 11-character "CA-" pattern as the RepositoryId columns that
        /// refer to it.
        /// </summary>
        [Key, IsUnicode(false), FixedLength(11), RegularExpression("^CA-[a-zA-Z0-9]{8}$")]
        public string Id { get; set; }

        [Required, StringLength(64)]
        public string Name { get; set; }

        [StringLength(512)]
        public string IOSAppAccess { get; set; }

        public bool IsEnabled { get; set; }


        [Required, Column(TypeName = "datetime2")]
        public DateTime UpdatedUtc { get; set; }

        public virtual ICollection<ProfileAttributeDefinition> ProfileAttributeDefinitions { get; set; }
        public virtual ICollection<Cabinet> Cabinets { get; set; }
        public virtual ICollection<RepositoryUser> RepositoryUsers { get; set; }
        public virtual ICollection<RepositoryGroup> Groups { get; set; }

        public override string ToString() => $"{nameof(Repository)}::{Id}::{Name}";
    }


    public class RepositoryGroup : IObjectWithUpdated
    {
        [Key, IsUnicode(false), FixedLength(11), RegularExpression("^UG-[a-zA-Z0-9]{8}$")]
        public string Id { get; set; }

        [IsUnicode(false), FixedLength(11), RegularExpression("^CA-[a-zA-Z0-9]{8}$")]
        public string RepositoryId { get; set; }

        /// <summary>
        /// AllowEmptyStrings lets an empty name pass validation, while null still fails.
        /// </summary>
        [Required(AllowEmptyStrings = true), StringLength(512)] public string Name { get; set; }

        public bool? External { get; set; }
        public bool? Hidden { get; set; }
        public bool? HideMembership { get; set; }

        [Required, Column(TypeName = "datetime2")]
        public DateTime UpdatedUtc { get; set; }

        [ForeignKey(nameof(RepositoryId))] public virtual Repository Repository { get; set; }
        public virtual ICollection<RepositoryGroupMember> Members { get; set; }
        public virtual ICollection<CabinetAcl> CabinetAcls { get; set; }

    }

    public class RepositoryGroupMember : IObjectWithUpdated
    {
        [Key, DatabaseGenerated(DatabaseGeneratedOption.Identity)]
        public long Id { get; set; }
        /// <summary>
        /// A nullable string foreign key to RepositoryGroup, so EF treats the group link as
        /// optional.
        /// </summary>
        public string GroupId { get; set; }

        /// <summary>
        /// Required and non-Unicode with 63 characters, matching User.Id, which it references.
        /// </summary>
        [Required, IsUnicode(false), StringLength(63)] public string UserId { get; set; }

        [Required, Column(TypeName = "datetime2")]
        public DateTime UpdatedUtc { get; set; }

        [ForeignKey(nameof(GroupId))] public virtual RepositoryGroup Group { get; set; }
        [ForeignKey(nameof(UserId))] public virtual User User { get; set; }
    }

    public class User : IObjectWithUpdated
    {
        [Key, IsUnicode(false), StringLength(63)]
        public string Id { get; set; }

        [StringLength(512)]
        public string Email { get; set; }

        [Required(AllowEmptyStrings = true)]
        public string DisplayName { get; set; }

        [Column(TypeName = "datetime2")]
        public DateTime? LastLoginUtc { get; set; }

        [Column(TypeName = "datetime2")]
        public DateTime? RegisteredUtc { get; set; }

        [Required, Column(TypeName = "datetime2")]
        public DateTime UpdatedUtc { get; set; }

        public virtual ICollection<RepositoryUser> RepositoryUsers { get; set; }

        public virtual ICollection<RepositoryGroupMember> GroupMembers { get; set; }

    }

    public class ServiceUser : IObjectWithUpdated
    {
        [Key, DatabaseGenerated(DatabaseGeneratedOption.Identity)]
        public int Id { get; set; }

        [Required]
        public IdentityTypes IdentityType { get; set; }

        [StringLength(256), Required]
        public string Name { get; set; }

        /// <summary>
        /// Complex type, so its data is stored in the ServiceUser row itself and is read and
        /// written through the list's Serialized property.
        /// </summary>
        [Required]
        public UserClaimsList ClaimsList { get; set; }

        [Required, Column(TypeName = "datetime2")]
        public DateTime UpdatedUtc { get; set; }
    }

    /// <summary>
    /// A plain object with Newtonsoft attributes rather than an entity. Its JSON form carries the
    /// encrypted password under the name Password, the connection security as its enum name, and no
    /// plaintext.
    /// </summary>
    public class Smtp
    {
        public string Server { get; set; }

        public int Port { get; set; }

        [JsonConverter(typeof(StringEnumConverter))]
        public SmtpSecureSocketOptions ConnectionSecurity { get; set; }

        public bool RequiresAuthentication { get; set; }

        public bool UseDefaultCredentials { get; set; }

        public string UserName { get; set; }

        [JsonProperty("Password")]
        public string PasswordEncrypted { get; set; }

        public string From { get; set; }

        public string To { get; set; }

        /// <summary>
        /// JsonIgnore keeps the decrypted value out of JSON; reads decrypt PasswordEncrypted and
        /// writes encrypt into it.
        /// </summary>
        [JsonIgnore]
        public string Password { get => EncryptionProvider.Default.Decrypt(PasswordEncrypted); set => PasswordEncrypted = EncryptionProvider.Default.Encrypt(value); }
    }

    /// <summary>
    /// List of claim strings that EF treats as a complex type. Serialized is its string form, a
    /// JSON array such as ["a","b"].
    /// </summary>
    [ComplexType]
    public class UserClaimsList : List<string>
    {
        private static readonly NLog.ILogger logger = ZentaNor.LDService.Common.Logger.LoggerProvider.Default.Dashboard;

        public UserClaimsList() { }
        public UserClaimsList(IEnumerable<string> claims) : base(claims) { }

        [JsonIgnore]
        public string Serialized
        {
            get => SerializeObject(this);
            set
            {
                // The list is cleared first, so a blank or unreadable value leaves it empty rather
                // than keeping earlier claims.
                Clear();

                if (!string.IsNullOrWhiteSpace(value))
                {
                    try
                    {
                        var deserializedClaims = DeserializeObject<IEnumerable<string>>(value);
                        // Parsed claims are appended after the clear. The JSON literal null makes
                        // AddRange throw, and the catch below logs that like any other parse
                        // failure.
                        AddRange(deserializedClaims);
                    }
                    catch (Exception e)
                    {
                        // The exception is logged and swallowed, so loading a bad value yields an
                        // empty claim list instead of an error.
                        logger.Error(e, "Unable to deserialize user claims list: " + value + ". Exception message: " + e.Message);
                    }
                }
            }
        }
    }

    public static class ModelExtensions
    {
        /// <summary>
        /// Compares name, identity type and claims as sets; Id and UpdatedUtc are ignored. Order
        /// and duplicates do not matter, so ["a","b","a"] equals ["b","a"].
        /// </summary>
        public static bool AreEqual(this ServiceUser @this, ServiceUser other)
        {
            return @this.Name == other.Name &&
                   @this.IdentityType == other.IdentityType &&
                   new HashSet<string>(@this.ClaimsList).SetEquals(other.ClaimsList);
        }
    }

}
