/*
 * Maps a user group within a repository, with a name, optional External, Hidden and HideMembership
 * flags, its member rows and its cabinet ACL rows. It hangs under one RepositoryView through
 * RepositoryId.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using ZentaNor.LDService.Persistence.LdServiceStorageContext.Models;
using ZentaNor.LDService.Persistence.LdServiceStorageContext.Models.Attributes;

namespace ZentaNor.LDService.Persistence.IntegrationContext.Models
{
    public class RepositoryGroupView : IObjectWithUpdated
    {
        public const string ViewName = "RepositoryGroupsView";

        /// <summary>
        /// The key pattern is UG- plus eight letters or digits: 3+8 = 11 characters, e.g.
        /// UG-abcd1234.
        /// </summary>
        [Key]
        [IsUnicode(false)]
        [FixedLength(11)]
        [RegularExpression("^UG-[a-zA-Z0-9]{8}$")]
        public string Id { get; set; }

        /// <summary>
        /// RepositoryId is not Required, so a group row may have no repository.
        /// </summary>
        [IsUnicode(false)]
        [FixedLength(11)]
        [RegularExpression("^CA-[a-zA-Z0-9]{8}$")]
        public string RepositoryId { get; set; }

        [Required(AllowEmptyStrings = true)]
        [StringLength(512)]
        public string Name { get; set; }

        /// <summary>
        /// These three flags are nullable, so null stays distinct from false.
        /// </summary>
        public bool? External { get; set; }

        public bool? Hidden { get; set; }

        public bool? HideMembership { get; set; }

        [Required]
        [Column(TypeName = "datetime2")]
        public DateTime UpdatedUtc { get; set; }

        [ForeignKey(nameof(RepositoryId))]
        public virtual RepositoryView Repository { get; set; }

        public virtual ICollection<RepositoryGroupMemberView> Members { get; set; }

        public virtual ICollection<CabinetAclView> CabinetAcls { get; set; }
    }
}
