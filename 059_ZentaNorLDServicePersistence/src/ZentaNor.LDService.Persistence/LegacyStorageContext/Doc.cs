/*
 * Entity for a row of the legacy Docs table: a document ID key, a modification number, an envelope
 * URL and the path of the document's XML profile file.
 */
namespace ZentaNor.LDService.Persistence.LegacyStorageContext
{
    using System.ComponentModel.DataAnnotations;

    public class Doc
    {
        [Key]
        [StringLength(14)]
        public string docID { get; set; }

        public long modNum { get; set; }

        [Required]
        [StringLength(512)]
        public string envUrl { get; set; }

        [Required]
        [StringLength(512)]
        public string profile { get; set; }

        public override string ToString()
        {
            // ReSharper disable once UseStringInterpolation
            return string.Format("Doc:'{0}':{1}", docID, profile);
        }
    }
}
