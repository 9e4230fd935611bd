// ReSharper disable InconsistentNaming

namespace ZentaNor.SyncClient.Common.Infrastructure.Models
{
  using System;
  using ZentaNor.Rest.Contracts.Models.V1;
  using NdContainerTreeItem = ZentaNor.Rest.Client.DTO.NdContainerTreeItem;

  /// <summary>
  /// Copies the fields of a REST container tree item and adds a parent envelope id and synchronized
  /// flag; equality and hashing use only EnvelopeId and ParentEnvelopeId.
  /// </summary>
  internal class NdContainerTreeItemExtended : IEquatable<NdContainerTreeItemExtended>
  {
    public NdContainerTreeItemExtended(NdContainerTreeItem ndContainerTreeItem, string parentEnvelopeId, bool isSynchronized)
    {
      EnvelopeId = ndContainerTreeItem.EnvelopeId;
      Identifier = ndContainerTreeItem.Identifier;
      Name = ndContainerTreeItem.Name;
      Path = ndContainerTreeItem.Path;
      Status = ndContainerTreeItem.Status;

      ParentEnvelopeId = parentEnvelopeId;
      IsSynchronized = isSynchronized;
    }

    public string EnvelopeId { get; private set; }

    public string Identifier { get; private set; }

    public string ParentEnvelopeId { get; private set; }

    public string Name { get; private set; }

    public string Path { get; private set; }

    public bool IsSynchronized { get; private set; }

    public string Status { get; private set; }

    public override bool Equals(object obj)
    {
      return Equals(obj as NdContainerTreeItemExtended);
    }

    public override int GetHashCode()
    {
      // Since + binds tighter than ?? and ?? groups to the right, a non-null EnvelopeId returns
      // its hash alone; otherwise a non-null ParentEnvelopeId gives the empty string's hash plus
      // its hash, and with both null the empty string's hash is returned.
      return EnvelopeId?.GetHashCode()
             ?? string.Empty.GetHashCode() + ParentEnvelopeId?.GetHashCode()
             ?? string.Empty.GetHashCode();
    }

    public bool Equals(NdContainerTreeItemExtended other)
    {
      // Both the envelope ids and the parent envelope ids must match, compared with ordinal string
      // equality.
      if (EnvelopeId == other?.EnvelopeId)
      {
        return ParentEnvelopeId == other?.ParentEnvelopeId;
      }
      return false;
    }
  }
}
