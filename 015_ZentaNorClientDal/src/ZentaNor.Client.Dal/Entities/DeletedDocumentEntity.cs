/*
 * Records a deleted document by its file name, which serves as the document id.
 */
using LiteDB;

namespace ZentaNor.Client.Dal.Entities
{
    public class DeletedDocumentEntity
    {
        [BsonId]
        public string FileName { get; set; }
    }
}
