/*
 * Join entity that links documents to document locations, read from the
 * DocumentDocumentLocationsView view.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using ZentaNor.LDService.Persistence.LdServiceStorageContext.Models.Attributes;

namespace ZentaNor.LDService.Persistence.IntegrationContext.Models
{
    public class DocumentDocumentLocationView
    {
        public const string ViewName = "DocumentDocumentLocationsView";

        /// <summary>
        /// Both key columns are also foreign keys, so each pair (Document_Id,
        /// DocumentLocation_EnvelopeId) names one link and appears only once. Column Order fixes
        /// the order of the key parts.
        /// </summary>
        [Key]
        [Column(Order = 1)]
        public long Document_Id { get; set; }

        [Key]
        [Column(Order = 2)]
        [IsUnicode(false)]
        [StringLength(512)]
        public string DocumentLocation_EnvelopeId { get; set; }

        [ForeignKey(nameof(Document_Id))]
        public virtual DocumentView Document { get; set; }

        [ForeignKey(nameof(DocumentLocation_EnvelopeId))]
        public virtual DocumentLocationView DocumentLocation { get; set; }
    }
}
