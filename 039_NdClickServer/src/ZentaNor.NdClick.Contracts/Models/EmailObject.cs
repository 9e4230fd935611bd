using System.Collections.Generic;

namespace ZentaNor.NdClick.Contracts.Models
{
    /// <summary>
    /// An e-mail asked for by the browser: the documents to attach, the recipients, the subject and the body.
    /// </summary>
    public class EmailObject
    {
        public List<EmailObjectDocument> Documents { get; set; }

        public List<string> To { get; set; }

        public string Subject { get; set; }

        public string Html { get; set; }

        public string Plain { get; set; }
    }

    public class EmailObjectDocument
    {
        public string EnvelopeId { get; set; }

        public int DocumentNum { get; set; }

        public int Version { get; set; }

        public string AttachmentId { get; set; }
    }
}
