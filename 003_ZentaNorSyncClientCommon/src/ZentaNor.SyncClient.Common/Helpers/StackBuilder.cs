/*
 * Builds a Stack from one starting item or from a sequence; with a sequence, the last item
 * enumerated ends up on top.
 */
using System.Collections.Generic;

namespace ZentaNor.SyncClient.Common.Helpers
{
    public static class StackBuilder
    {
        public static Stack<T> Create<T>(T initialItem)
        {
            var stack = new Stack<T>();
            stack.Push(initialItem);
            return stack;
        }

        public static Stack<T> Create<T>(IEnumerable<T> items) => new Stack<T>(items);
    }
}
