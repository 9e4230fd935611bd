/*
 * Response carrying the URL, tagged with member name url, for a document preview.
 */
using System.Runtime.Serialization;

namespace ZentaNor.Rest.Contracts.Models
{
	public class DocumentPreviewResponse
	{
		[DataMember(Name = "url")]
		public string Url { get; set; }
	}
}
