/*
 * Describes one push action: its type, paths, user and envelope ids. It can be built from raw
 * values or copied from an existing PushActionBase. Two instances are equal when their type,
 * relative path and user match, whatever the other fields hold.
 */
using System;
using ZentaNor.SyncClient.Common.Infrastructure.Syncing.Push.PushActions;

namespace ZentaNor.SyncClient.Common.Infrastructure.Syncing.Push.Models
{
	public class PushActionInfo : IEquatable<PushActionInfo>
	{
		public PushActionType ActionType               { get; }
		public string         ItemRelativePath         { get; set; }
		public string         ItemOldRelativePath      { get; set; }
		public string         ItemPreviousName         { get; }
		public string         UserId                   { get; }
		public string         ItemEnvelopeId           { get; set; }
		public string         ParentContainerEnvelopeId{ get; set; }
		public bool           IsItemFile               { get; set; }

		public bool IsApproved { get; set; }

		public PushActionInfo(PushActionType pushActionType, string itemRelativePath, string userId, string itemPreviousName = null, string itemOldRelativePath = null, bool? isItemFile = null)
		{
			ActionType          = pushActionType;
			ItemRelativePath    = itemRelativePath;
			UserId              = userId;
			ItemPreviousName    = itemPreviousName;
			ItemOldRelativePath = itemOldRelativePath;
			// When isItemFile is omitted, IsItemFile keeps its default of false.
			if (isItemFile != null)
			{
				IsItemFile = isItemFile.Value;
			}
		}

		public PushActionInfo(PushActionBase pushAction) : this(pushAction.Type, pushAction.ItemRelativePath, pushAction.UserId, pushAction.ItemPreviousName, pushAction.ItemOldRelativePath)
		{
			// Takes the envelope id from ItemSyncInfo, else from ItemNdContainer, and is null when
			// neither is set.
			ItemEnvelopeId			  = pushAction.ItemSyncInfo?.EnvelopeId ?? pushAction.ItemNdContainer?.EnvelopeId;
			ParentContainerEnvelopeId = pushAction.ParentContainerEnvelopeId;
			IsItemFile				  = pushAction.IsItemFile;
		}

		public override bool Equals(object obj)
		{
			return Equals(obj as PushActionInfo);
		}

		public bool Equals(PushActionInfo other)
		{
			if (other == null)
				return false;

			return ActionType == other.ActionType && ItemRelativePath == other.ItemRelativePath && UserId == other.UserId;
		}

		public override int GetHashCode()
		{
			// Combines only the fields that Equals compares, and a null ItemRelativePath hashes
			// like an empty string.
			return ActionType.GetHashCode() ^ (ItemRelativePath ?? string.Empty).GetHashCode() ^ UserId.GetHashCode();
		}
	}
}
