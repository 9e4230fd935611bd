namespace ZentaNor.Client.Common.Infrastructure
{
    using System.Collections.Concurrent;
    using System.Collections.Generic;

    public class ReferenceCountDictionary<TKey> : ConcurrentDictionary<TKey, int>
    {
        public ReferenceCountDictionary()
        {
        }

        public ReferenceCountDictionary(IEqualityComparer<TKey> comparer) : base(comparer)
        {
        }

        //These functions are public with unvalidated input.
        //They are preferable to attempting to access the underlying dictionary directly because they are thread safe

        /// <summary>
        /// Increments the reference count for a key, will return one if the key is not in the dictionary
        /// </summary>
        /// <param name="keyToProtect">The key to increment the reference count on.</param>
        /// <returns>The new reference count</returns>
        public int AddKeyReference(TKey keyToProtect)
        {
            return AddOrUpdate(keyToProtect, 1, (key, oldValue) => oldValue + 1);
        }

        /// <summary>
        /// Decrements the reference count for a key, will remove and return zero if the key is not in the dictionary
        /// </summary>
        /// <param name="keyToRemoveProtection">The key to decrement the reference count on.</param>
        /// <returns>The new reference count</returns>
        public int RemoveKeyReference(TKey keyToRemoveProtection)
        {
            // A missing key is added with 0, never with a negative count.
            int result = AddOrUpdate(keyToRemoveProtection, 0, (key, oldValue) => oldValue - 1);
            // Another thread may increment between the decrement and the removal. If the removed
            // count is positive, it is added back, merged with any count re-created in the
            // meantime. For example, 1 drops to 0, another thread raises it to 1, TryRemove gets
            // 1, and 1 is restored.
            if (result == 0 && TryRemove(keyToRemoveProtection, out result) && result > 0)
            {
                return AddOrUpdate(keyToRemoveProtection, result, (key, oldValue) => oldValue + result);
            }
            return result;
        }
    }
}
