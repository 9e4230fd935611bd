/*
 * Identifies one document version, by id and version number, for an echo existence lookup.
 */
namespace ZentaNor.Client.Common.Contracts.Models
{
    public class DocumentEchoExistanceSearchCriteria
    {
        public string DocumentId { get; set; }
        public int Version { get; set; }
    }
}
