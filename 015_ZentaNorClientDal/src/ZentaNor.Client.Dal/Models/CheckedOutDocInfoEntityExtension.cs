/*
 * Turns a stored checked-out document entity into the shared CheckedOutDocInfo model by copying
 * its fields.
 */
using ZentaNor.Client.Common.Models;

namespace ZentaNor.Client.Dal.Models
{
  public static class CheckedOutDocInfoEntityExtension
  {
    public static CheckedOutDocInfo ToCheckedOutDocInfo(this CheckedOutDocInfoEntity target)
    {
      // A null entity gives null instead of throwing.
      if (target == null) return null;

      // The entity's Id becomes DocumentId; the other fields keep their names.
      return new CheckedOutDocInfo
      {
        DocumentId = target.Id,
        UserId = target.UserId,
        Version = target.Version,
        IsReadOnly = target.IsReadOnly,
        IsClosed = target.IsClosed,
        OpenedUtcTicks = target.OpenedUtcTicks
      };
    }
  }
}
