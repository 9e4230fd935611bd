/*
 * Wraps the list of a document's attachments.
 */
using System.Collections.Generic;

namespace ZentaNor.Rest.Contracts.Models.V2
{
	public class AttachmentList
    {
        public IList<DocumentAttachment> Attachments { get; set; }
    }
}
