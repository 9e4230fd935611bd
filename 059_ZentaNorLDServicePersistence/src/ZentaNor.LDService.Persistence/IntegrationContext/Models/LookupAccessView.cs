/*
 * Maps one access entry for a lookup: AccessLevel's inherited members, plus LookupId, a
 * CabinetDefault flag and UpdatedUtc. It has the same shape as DocumentAclView, but
 * LookupView.Access collects these rows.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using ZentaNor.LDService.Persistence.LdServiceStorageContext.Models;

namespace ZentaNor.LDService.Persistence.IntegrationContext.Models
{
    public class LookupAccessView : AccessLevel
    {
        public const string ViewName = "LookupAccessView";

        [Key]
        [DatabaseGenerated(DatabaseGeneratedOption.Identity)]
        public long Id { get; set; }

        public long LookupId { get; set; }

        public bool CabinetDefault { get; set; }

        [Required]
        [Column(TypeName = "datetime2")]
        public DateTime UpdatedUtc { get; set; }

        [ForeignKey(nameof(LookupId))]
        public virtual LookupView Lookup { get; set; }
    }
}
