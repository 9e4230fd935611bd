/*
 * Request naming a document by id and version for a preview.
 */
namespace ZentaNor.Rest.Contracts.Models
{
	public class DocumentPreviewRequest
	{
		public string DocumentId { get; set; }
		public string DocumentVersion { get; set; }
	}
}
