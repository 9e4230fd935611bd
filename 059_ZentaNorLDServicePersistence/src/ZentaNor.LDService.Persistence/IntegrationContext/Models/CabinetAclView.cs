/*
 * Entity for one cabinet access entry read from the CabinetsAclView view. It links a cabinet to
 * the group whose key is the inherited Principal value.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using ZentaNor.LDService.Persistence.LdServiceStorageContext.Models;
using ZentaNor.LDService.Persistence.LdServiceStorageContext.Models.Attributes;

namespace ZentaNor.LDService.Persistence.IntegrationContext.Models
{
    public class CabinetAclView : AccessLevel
    {
        public const string ViewName = "CabinetsAclView";

        [Key]
        [DatabaseGenerated(DatabaseGeneratedOption.Identity)]
        public long Id { get; set; }

        /// <summary>
        /// The pattern admits "NG-" plus 8 letters or digits: 3 + 8 = 11 characters, which matches
        /// the fixed length.
        /// </summary>
        [FixedLength(11)]
        [RegularExpression("^NG-[a-zA-Z0-9]{8}$")]
        [IsUnicode(false)]
        public string CabinetId { get; set; }

        /// <summary>
        /// An empty string passes validation; only null fails.
        /// </summary>
        [StringLength(512)]
        [Required(AllowEmptyStrings = true)]
        public string Name { get; set; }

        [Required]
        [Column(TypeName = "datetime2")]
        public DateTime UpdatedUtc { get; set; }

        [ForeignKey(nameof(CabinetId))]
        public virtual CabinetView Cabinet { get; set; }

        [ForeignKey(nameof(Principal))]
        public virtual RepositoryGroupView RepositoryGroup { get; set; }
    }
}
