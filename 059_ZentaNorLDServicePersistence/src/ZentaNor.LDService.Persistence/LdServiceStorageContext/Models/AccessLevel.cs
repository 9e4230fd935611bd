/*
 * Holds the permission set shared by CabinetAcl, DocumentAcl and LookupAccess. It has a required
 * Principal of up to 512 characters and five flags, each stored on its own, with no rule here
 * tying the flags together.
 */
using System.ComponentModel.DataAnnotations;
using ZentaNor.LDService.Persistence.LdServiceStorageContext.Models.Attributes;

namespace ZentaNor.LDService.Persistence.LdServiceStorageContext.Models
{
    public abstract class AccessLevel
    {
        [StringLength(512)]
        [IsUnicode(false)]
        [Required]
        public string Principal { get; set; }

        public bool View { get; set; }

        public bool Edit { get; set; }

        public bool Share { get; set; }

        public bool Administer { get; set; }

        public bool NoAccess { get; set; }
    }
}
