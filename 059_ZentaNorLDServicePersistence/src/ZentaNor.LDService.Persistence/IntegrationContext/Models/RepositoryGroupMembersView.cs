/*
 * Maps one membership of a user in a repository group. It joins RepositoryGroupView through
 * GroupId and UserView through UserId, and RepositoryGroupView.Members collects these rows.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using ZentaNor.LDService.Persistence.LdServiceStorageContext.Models;
using ZentaNor.LDService.Persistence.LdServiceStorageContext.Models.Attributes;

namespace ZentaNor.LDService.Persistence.IntegrationContext.Models
{
    public class RepositoryGroupMemberView : IObjectWithUpdated
    {
        public const string ViewName = "RepositoryGroupMembersView";

        [Key]
        [DatabaseGenerated(DatabaseGeneratedOption.Identity)]
        public long Id { get; set; }

        /// <summary>
        /// GroupId is the foreign key to RepositoryGroupView.Id, yet it carries none of that key's
        /// length or pattern attributes.
        /// </summary>
        public string GroupId { get; set; }

        /// <summary>
        /// This shares the 63-character limit of CredentialView.UserGuid and
        /// RepositoryUsersView.UserId.
        /// </summary>
        [Required]
        [IsUnicode(false)]
        [StringLength(63)]
        public string UserId { get; set; }

        [Required]
        [Column(TypeName = "datetime2")]
        public DateTime UpdatedUtc { get; set; }

        [ForeignKey(nameof(GroupId))]
        public virtual RepositoryGroupView Group { get; set; }

        [ForeignKey(nameof(UserId))]
        public virtual UserView User { get; set; }
    }
}
