/*
 * Document attachment that adds a type string, an id and a creation time.
 */
using System;

namespace ZentaNor.Rest.Contracts.Models.V2
{
	public class DocumentAttachment : AttachmentBase
    {
        public string Type { get; set; }
        public string Id { get; set; }
        public DateTime Created { get; set; }
    }
}
