/*
 * A user row as read from the users view, keyed by a short non-Unicode Id, with email, display
 * name, last login, registration and update times, and two navigation collections that link the
 * user to repository user rows and to group member rows.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using ZentaNor.LDService.Persistence.LdServiceStorageContext.Models.Attributes;

namespace ZentaNor.LDService.Persistence.IntegrationContext.Models
{
    public class UserView
    {
        public const string ViewName = "UsersView";

        [Key]
        [IsUnicode(false)]
        [StringLength(63)]
        public string Id { get; set; }

        [StringLength(512)]
        public string Email { get; set; }

        /// <summary>
        /// Empty strings pass validation here, but null does not, so an unnamed user must carry ""
        /// rather than null.
        /// </summary>
        [Required(AllowEmptyStrings = true)]
        public string DisplayName { get; set; }

        [Column(TypeName = "datetime2")]
        public DateTime? LastLoginUtc { get; set; }

        [Column(TypeName = "datetime2")]
        public DateTime? RegisteredUtc { get; set; }

        /// <summary>
        /// Unlike the two nullable times before it, this one is required and always has a value.
        /// </summary>
        [Required]
        [Column(TypeName = "datetime2")]
        public DateTime UpdatedUtc { get; set; }

        public virtual ICollection<RepositoryUsersView> RepositoryUsers { get; set; }

        public virtual ICollection<RepositoryGroupMemberView> GroupMembers { get; set; }
    }
}
