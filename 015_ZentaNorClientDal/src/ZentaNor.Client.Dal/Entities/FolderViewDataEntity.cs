/*
 * Records, per folder id, whether the Nd location column has been added.
 */
using LiteDB;

namespace ZentaNor.Client.Dal.Entities
{
    public class FolderViewDataEntity
    {
        [BsonId]
        public string FolderId { get; set; }

        public bool HasNdLocationColumnBeenAdded { get; set; }
    }
}
