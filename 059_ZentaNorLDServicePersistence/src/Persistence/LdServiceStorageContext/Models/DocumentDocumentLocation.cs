/*
 * Join row linking one Document to one DocumentLocation by envelope id, keyed on both columns so
 * each pair appears once; the context turns off cascade delete from the location side.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using ZentaNor.LDService.Persistence.LdServiceStorageContext.Models.Attributes;

namespace ZentaNor.LDService.Persistence.LdServiceStorageContext.Models
{
    public class DocumentDocumentLocation
    {
        [Key]
        [Column(Order = 1)]
        public long Document_Id { get; set; }

        [Key]
        [Column(Order = 2)]
        [IsUnicode(false)]
        [StringLength(512)]
        public string DocumentLocation_EnvelopeId { get; set; }

        [ForeignKey("Document_Id")]
        public virtual Document Document { get; set; }

        [ForeignKey("DocumentLocation_EnvelopeId")]
        public virtual DocumentLocation DocumentLocation { get; set; }
    }
}
