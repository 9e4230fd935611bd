/*
 * Stores the outcome of a save-as for a file, keyed by file name: whether it produced a new
 * document, version or copy, and whether it is official.
 */
using LiteDB;

namespace ZentaNor.Client.Dal.Entities
{
    public class ExtensibilitySaveAsOperationResultEntity
    {
        [BsonId]
        public string FileName { get; set; }

        public bool IsNew { get; set; }

        public bool IsNewVersion { get; set; }

        public bool IsNewCopy { get; set; }

        public int? OriginalDocumentOfficialVersion { get; set; }

        public int? OverwriteConfirmationResult { get; set; }

        public bool IsOfficial { get; set; }
    }
}
