/*
 * Maps a stored checked-out record to the CheckedOutDocInfo model, copying every field except the
 * Guid id.
 */
using ZentaNor.Client.Common.Contracts.Models;
using ZentaNor.Client.Dal.Entities;

namespace ZentaNor.Client.Dal.Helpers
{
    public static class CheckedOutDocInfoEntityExtensions
    {
        public static CheckedOutDocInfo ToCheckedOutDocInfo(this CheckedOutDocInfoEntity entity)
        {
            // A null entity, such as GetFirstOrDefault returns when nothing matches, maps to null
            // instead of throwing.
            if (entity == null)
            {
                return null;
            }

            return new CheckedOutDocInfo
            {
                DocumentId = entity.DocumentId,
                Version = entity.Version,
                UserId = entity.UserId,
                IsReadOnly = entity.IsReadOnly,
                IsClosed = entity.IsClosed,
                OpenedUtcTicks = entity.OpenedUtcTicks
            };
        }
    }
}
