/*
 * Extends the base obtain result with plain identity fields (ID, identifier, version, name and
 * extension) instead of a full DocumentInfo. It carries no data-contract attributes.
 */
namespace ZentaNor.Client.Common.Contracts.Models.ObtainDocument
{
    public class OfflineObtainDocumentResult : BaseObtainDocumentResult
    {
        public string Id { get; set; }

        public string Identifier { get; set; }

        public int Version { get; set; }

        public string Name { get; set; }

        public string Extension { get; set; }
    }
}
