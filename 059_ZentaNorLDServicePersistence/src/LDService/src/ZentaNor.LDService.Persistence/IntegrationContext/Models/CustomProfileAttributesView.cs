/*
 * Maps one custom profile attribute value. A Value string is held by a document, through
 * DocumentId, for one attribute definition, through ProfileAttributeDefinitionId, and each row
 * also carries a short Order column. The two ids are the foreign keys behind the Document and
 * Definition navigations, and DocumentView.CustomProfileAttributes gathers these rows per
 * document.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace ZentaNor.LDService.Persistence.IntegrationContext.Models
{
    public class CustomProfileAttributeView
    {
        public const string ViewName = "CustomProfileAttributesView";

        [Key]
        [DatabaseGenerated(DatabaseGeneratedOption.Identity)]
        public long Id { get; set; }

        public long DocumentId { get; set; }

        public int ProfileAttributeDefinitionId { get; set; }

        public short Order { get; set; }

        public string Value { get; set; }

        [ForeignKey(nameof(DocumentId))]
        public virtual DocumentView Document { get; set; }

        [ForeignKey(nameof(ProfileAttributeDefinitionId))]
        public virtual ProfileAttributeDefinitionView Definition { get; set; }
    }
}
