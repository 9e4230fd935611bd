using System;

namespace ZentaNor.LDService.SyncService.Infrastructure.Jobs
{
    public static class ObjectExtensions
    {
        /// <summary>
        /// Does the action with the item and hands the item on (to set up a new item in an expression).
        /// </summary>
        public static T SideEffect<T>(this T item, Action<T> action)
        {
            action(item);
            return item;
        }
    }
}
