/*
 * Describes one context menu entry: its caption, action type, enabled flag and the sync items it
 * applies to. The params constructor stores the passed array as RelatedSyncItems; the empty one
 * leaves every property at its default.
 */
namespace ZentaNor.SyncClient.Common.Infrastructure.Models
{
  using System.Collections.Generic;
  using ZentaNor.SyncClient.Common.DAL.Models;

  public class NdSyncContextMenuItem
  {
    public NdSyncContextMenuItem()
    {
    }

    public NdSyncContextMenuItem(string caption, NdSyncContextMenuActionType actionType, bool isEnabled, params SyncItem[] relatedSyncItems)
    {
      Caption = caption;
      ActionType = actionType;
      IsEnabled = isEnabled;
      RelatedSyncItems = relatedSyncItems;
    }

    public string Caption { get; set; }

    public NdSyncContextMenuActionType ActionType { get; set; }

    public bool IsEnabled { get; set; }

    public IEnumerable<SyncItem> RelatedSyncItems { get; set; }
  }
}
