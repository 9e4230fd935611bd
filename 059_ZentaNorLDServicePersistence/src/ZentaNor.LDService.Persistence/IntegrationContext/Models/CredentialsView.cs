/*
 * Maps a stored credential row with a user's identity fields, a TokenType and the time its refresh
 * token last changed. It ties to one HostSettingsView row through HostSettingsId and to a
 * collection of CabinetView rows. Id is database-generated, so a new instance carries 0 until it
 * is saved.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using ZentaNor.LDService.Persistence.LdServiceStorageContext.Models.Attributes;

namespace ZentaNor.LDService.Persistence.IntegrationContext.Models
{
    public class CredentialView
    {
        public const string ViewName = "CredentialsView";

        [Key]
        [DatabaseGenerated(DatabaseGeneratedOption.Identity)]
        public int Id { get; set; }

        [StringLength(40)]
        public string Name { get; set; }

        [IsUnicode(false)]
        [StringLength(63)]
        public string UserGuid { get; set; }

        [StringLength(512)]
        public string UserEmail { get; set; }

        public string UserDisplayName { get; set; }

        [StringLength(512)]
        public string UserSortLookupBy { get; set; }

        [StringLength(512)]
        public string UserOrganization { get; set; }

        /// <summary>
        /// Both datetime2 columns are non-nullable DateTime, so an unset value stays
        /// DateTime.MinValue, which datetime2 can hold and the older datetime type cannot.
        /// </summary>
        [Required]
        [Column(TypeName = "datetime2")]
        public DateTime RefreshTokenUpdatedUtc { get; set; }

        [StringLength(512)]
        [IsUnicode(false)]
        [Required]
        public string TokenType { get; set; }

        public int HostSettingsId { get; set; }

        [Required]
        [Column(TypeName = "datetime2")]
        public DateTime UpdatedUtc { get; set; }

        [ForeignKey(nameof(HostSettingsId))]
        public virtual HostSettingsView HostSettings { get; set; }

        public virtual ICollection<CabinetView> Cabinets { get; set; }

        /// <summary>
        /// For Id 7 and Name Main this gives CredentialView::7::Main. A null Name leaves the text
        /// ending in ::.
        /// </summary>
        public override string ToString() => $"{nameof(CredentialView)}::{Id}::{Name}";
    }
}
