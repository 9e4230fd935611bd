/*
 * Gathers one item's user, name, envelope ids, container type and pull action type, built either
 * from a pull action result or from a stored SyncItem with the pull action type passed separately.
 * The two constructors fill different fields: only the first sets DestinationContainerEnvelopeId,
 * and only the second sets ParentContainerRelativePath. Whether the item is a container follows
 * from ContainerType being set.
 */
#nullable enable
namespace ZentaNor.SyncClient.Common.Infrastructure.Models
{
  using DAL.Models;
  using ZentaNor.Rest.Contracts.Models.V1;
  using Syncing.Pull.Models;

  public class LongPathItem
  {
    public LongPathItem(PullActionResult pullActionResult)
    {
      UserId = pullActionResult.UserId;
      Name = pullActionResult.TargetItemName;
      EnvelopeId = pullActionResult.TargetItemEnvelopeId;
      ParentContainerEnvelopeId = pullActionResult.ParentContainerEnvelopeId;
      DestinationContainerEnvelopeId = pullActionResult.DestinationContainerEnvelopeId;
      ContainerType = pullActionResult.TargetContainerType;
      PullActionType = pullActionResult.PullActionType;
      IsItemSynchronized = pullActionResult.IsItemSynchronized;
    }

    public LongPathItem(SyncItem syncItem, PullActionType pullActionType, NdSyncContainerType? containerType = null, string? relativePath = null)
    {
      UserId = syncItem.UserId;
      Name = syncItem.NdName;
      EnvelopeId = syncItem.EnvelopeId;
      ParentContainerEnvelopeId = syncItem.ParentContainerEnvelopeId;
      // Defaults to null, which makes IsContainer false for this item.
      ContainerType = containerType;
      PullActionType = pullActionType;
      IsItemSynchronized = syncItem.IsSynchronized;
      // Falls back to the item's local path when no relative path is passed.
      ParentContainerRelativePath = relativePath ?? syncItem.LocalPath;
    }

    public string UserId { get; }

    public string Name { get; set; }

    public string EnvelopeId { get; }

    public string ParentContainerEnvelopeId { get; }

    public string? DestinationContainerEnvelopeId { get; }

    public NdSyncContainerType? ContainerType { get; }

    public bool IsContainer => ContainerType != null;

    public string? ParentContainerRelativePath { get; set; }

    public PullActionType PullActionType { get; }

    /// <summary>
    /// Set by neither constructor, so it stays 0 until assigned.
    /// </summary>
    public long SyncMod { get; set; }

    public bool IsItemSynchronized { get; }
  }
}
#nullable disable
