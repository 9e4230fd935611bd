/*
 * Visits a container tree depth-first with an explicit stack, so a deep tree cannot overflow the
 * call stack. The action runs on the given container and on each non-null descendant, each exactly
 * once per occurrence in the tree.
 */
using System;
using System.Collections.Generic;
using NdContainerTreeItem = ZentaNor.Rest.Client.DTO.NdContainerTreeItem;

namespace ZentaNor.SyncClient.Common.Helpers
{
    public static class NdContainerTreeItemExtensions
    {
        /// <summary>
        /// Runs the action on the container and on every container below it (the synced tree; the ancestors are not part of it).
        /// </summary>
        public static void ExecuteActionOnSyncedContainersInTree(this NdContainerTreeItem containerTree, Action<NdContainerTreeItem> action)
        {
            // A null tree is silently skipped, and the action is validated only after this check.
            if (containerTree == null)
            {
                return;
            }

            if (action == null)
            {
                throw new ArgumentNullException(nameof(action));
            }

            var pending = new Stack<NdContainerTreeItem>();
            pending.Push(containerTree);
            while (pending.Count > 0)
            {
                var container = pending.Pop();
                action(container);
                if (container.SubContainers == null)
                {
                    continue;
                }

                // Children are pushed in order and popped last-first. For a root with children A
                // and B, the order is root, B, B's subtree, then A, A's subtree.
                foreach (var subContainer in container.SubContainers)
                {
                    if (subContainer != null)
                    {
                        pending.Push(subContainer);
                    }
                }
            }
        }
    }
}
