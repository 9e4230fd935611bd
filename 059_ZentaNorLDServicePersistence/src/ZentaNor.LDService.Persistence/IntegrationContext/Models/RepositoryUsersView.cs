/*
 * Links repositories to users through an explicit row keyed by both ids, with an IsExternal flag
 * for each repository and user pair.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using ZentaNor.LDService.Persistence.LdServiceStorageContext.Models.Attributes;

namespace ZentaNor.LDService.Persistence.IntegrationContext.Models
{
    public class RepositoryUsersView
    {
        public const string ViewName = "RepositoryUsersView";

        /// <summary>
        /// The composite key is ordered RepositoryId first, then UserId. The two columns are stored
        /// under the names Repository_Id and User_Id.
        /// </summary>
        [Key]
        [Column("Repository_Id",Order = 0)]
        [IsUnicode(false)]
        [FixedLength(11)]
        [RegularExpression("^CA-[a-zA-Z0-9]{8}$")]
        public string RepositoryId { get; set; }

        [Key]
        [Column("User_Id", Order = 1)]
        [IsUnicode(false)]
        [StringLength(63)]
        public string UserId { get; set; }

        /// <summary>
        /// Required on both navigations means each link row must have both a repository and a user.
        /// </summary>
        [Required]
        public virtual RepositoryView Repository { get; set; }

        [Required]
        public virtual UserView User { get; set; }

        public bool IsExternal { get; set; }
    }
}
