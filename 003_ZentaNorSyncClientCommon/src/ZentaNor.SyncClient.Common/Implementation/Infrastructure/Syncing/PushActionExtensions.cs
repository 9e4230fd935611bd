/*
 * Classifies push actions. A rename counts only when the type is Rename and a non-blank previous
 * name is present. Deletion is decided by the action type's own IsDelete check.
 */
using System;
using JetBrains.Annotations;
using ZentaNor.SyncClient.Common.Infrastructure.Syncing.Push;
using ZentaNor.SyncClient.Common.Infrastructure.Syncing.Push.PushActions;

namespace ZentaNor.SyncClient.Common.Helpers
{
	public static class PushActionExtensions
	{
		public static bool IsRename([NotNull] this PushActionBase pushAction)
		{
			return pushAction.Type == PushActionType.Rename && !string.IsNullOrWhiteSpace(pushAction.ItemPreviousName);
		}

		public static bool IsDelete([NotNull] this PushActionBase pushAction)
		{
			return pushAction.Type.IsDelete();
		}
	}
}
