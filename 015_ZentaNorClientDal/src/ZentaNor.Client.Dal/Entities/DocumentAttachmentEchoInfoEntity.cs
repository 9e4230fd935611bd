/*
 * Stores the local echo record of a document attachment, keyed by its local file name, with the
 * owner, the document, file details, save status and file state.
 */
using LiteDB;
using ZentaNor.Client.Common.Contracts.Models;
using ZentaNor.Client.Dal.Enums;

namespace ZentaNor.Client.Dal.Entities
{
    public class DocumentAttachmentEchoInfoEntity
    {
        [BsonId]
        public string LocalFileName { get; set; }

        public string UserId { get; set; }

        public string DocumentId { get; set; }

        public string Name { get; set; }

        public string Extension { get; set; }

        public string Description { get; set; }

        public string Type { get; set; }

        /// <summary>
        /// Creation and last-use times are UTC ticks.
        /// </summary>
        public long CreatedUtcTicks { get; set; }

        public long LaseUsedUtcTicks { get; set; }

        public SaveStatus SaveStatus { get; set; }

        public FileState StateValue { get; set; }

        public string BackupFileName { get; set; }

        /// <summary>
        /// Because the flag is nullable, documents stored without this field read back as null
        /// rather than false.
        /// </summary>
        public bool? IsEcho { get; set; }
    }
}
