/*
 * Maps a host configuration row holding a client id, host name and redirect URL. CredentialView
 * rows refer to it through HostSettingsId.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using ZentaNor.LDService.Persistence.LdServiceStorageContext.Models.Attributes;

namespace ZentaNor.LDService.Persistence.IntegrationContext.Models
{
    public class HostSettingsView
    {
        public const string ViewName = "HostSettingsView";

        [Key]
        [DatabaseGenerated(DatabaseGeneratedOption.Identity)]
        public int Id { get; set; }

        [StringLength(40)]
        public string Name { get; set; }

        /// <summary>
        /// FixedLength(11) stands here without a RegularExpression, unlike the other 11-character
        /// ids in these views.
        /// </summary>
        [Required]
        [FixedLength(11)]
        public string ClientId { get; set; }

        [Required]
        [StringLength(256)]
        public string HostName { get; set; }

        [Required]
        [StringLength(256)]
        public string RedirectUrl { get; set; }

        /// <summary>
        /// For Id 3 and Name Primary this gives HostSettingsView::3::Primary.
        /// </summary>
        public override string ToString() => $"{ViewName}::{Id}::{Name}";
    }
}
