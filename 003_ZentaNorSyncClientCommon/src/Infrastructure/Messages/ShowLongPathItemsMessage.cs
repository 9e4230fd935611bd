/*
 * Message carrying a settable list of LongPathItem entries, null until assigned.
 */
namespace ZentaNor.SyncClient.Common.Infrastructure.Messages
{
  using System.Collections.Generic;
  using Models;

  public class ShowLongPathItemsMessage
  {
    public List<LongPathItem> LongPathItemsList { get; set; }
  }
}
