/*
 * Maps the definition of one profile attribute within a repository. It holds a numeric
 * AttributeId, a name, a type, and input options such as maximum and padded length, uppercasing,
 * punctuation and lookup use. It belongs to one RepositoryView through RepositoryId.
 * CustomProfileAttributeView and LookupView rows refer to it through its Id.
 */
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using ZentaNor.LDService.Persistence.LdServiceStorageContext.Models.Attributes;
using ZentaNor.LDService.Persistence.LdServiceStorageContext.Models.Enums;

namespace ZentaNor.LDService.Persistence.IntegrationContext.Models
{
    public class ProfileAttributeDefinitionView
    {
        public const string ViewName = "ProfileAttributeDefinitionsView";

        [Key]
        [DatabaseGenerated(DatabaseGeneratedOption.Identity)]
        public int Id { get; set; }

        /// <summary>
        /// A non-unique index covers RepositoryId. The pattern is CA- plus eight letters or digits,
        /// 11 characters in all.
        /// </summary>
        [Index]
        [FixedLength(11)]
        [RegularExpression("^CA-[a-zA-Z0-9]{8}$")]
        [IsUnicode(false)]
        public string RepositoryId { get; set; }

        [Required]
        public int AttributeId { get; set; }

        public string Name { get; set; }

        [Required]
        public ProfileAttributeType Type { get; set; }

        public bool AllowPunctuation { get; set; }

        public bool BaseSecurity { get; set; }

        public int DefaultSource { get; set; }

        public bool ForceUppercase { get; set; }

        public bool HideLookup { get; set; }

        /// <summary>
        /// Unlike the other numeric options, this one is nullable, so null means no value.
        /// </summary>
        public int? Linked { get; set; }

        public int MaxLength { get; set; }

        public int PadToLength { get; set; }

        public bool PromptIfEmpty { get; set; }

        public bool UseLookup { get; set; }

        public bool AllowMultipleValues { get; set; }

        [ForeignKey(nameof(RepositoryId))]
        public virtual RepositoryView Repository { get; set; }

        public virtual ICollection<CabinetView> Cabinets { get; set; }

        /// <summary>
        /// This gives, e.g., ProfileAttributeDefinitionView::CA-abcd1234::42. Name is not part of
        /// the text.
        /// </summary>
        public override string ToString()
        {
            return string.Format("{0}::{1}::{2}", nameof(ProfileAttributeDefinitionView), RepositoryId, AttributeId);
        }
    }
}
