/*
 * Links users to repositories as a join row with a composite key of repository id and user id, and
 * records whether the user is external to that repository.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using ZentaNor.LDService.Persistence.LdServiceStorageContext.Models.Attributes;

namespace ZentaNor.LDService.Persistence.LdServiceStorageContext.Models
{
    public class RepositoryUser
    {
        #region -- properties --

        /// <summary>
        /// The explicit column names and the Order values 0 and 1 fix the key columns as
        /// Repository_Id followed by User_Id.
        /// </summary>
        [Key]
        [Column("Repository_Id", Order = 0)]
        [FixedLength(11)]
        [RegularExpression(@"^CA-[a-zA-Z0-9]{8}$")]
        [IsUnicode(false)]
        public string RepositoryId { get; set; }

        [Key]
        [Column("User_Id", Order = 1)]
        [StringLength(63)]
        [IsUnicode(false)]
        public string UserId { get; set; }

        [Required]
        public bool IsExternal { get; set; }

        #endregion //  -- properties --
        #region -- navigation properties --

        /// <summary>
        /// Both navigations are Required, so each link depends on an existing Repository row and an
        /// existing User row.
        /// </summary>
        [Required]
        public virtual Repository Repository { get; set; }

        [Required]
        public virtual User User { get; set; }

        #endregion // --  navigation properties --
    }
}
