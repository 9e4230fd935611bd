/*
 * Equality comparer for CustomProfileColumnInfo that defers to the type's own Equals and
 * GetHashCode and adds its own null handling.
 */
namespace ZentaNor.Client.Common.Infrastructure
{
    using System;
    using System.Collections.Generic;

    using ZentaNor.Client.Common.Contracts.Models;

    public class CustomColumnsEqualityComparer : IEqualityComparer<CustomProfileColumnInfo>
    {
        public bool Equals(CustomProfileColumnInfo x, CustomProfileColumnInfo y)
        {
            // A null on either side gives false, so two nulls count as unequal here.
            if (ReferenceEquals(x, null) ||
                ReferenceEquals(y, null))
            {
                return false;
            }

            return x.Equals(y);
        }

        public int GetHashCode(CustomProfileColumnInfo obj)
        {
            // A null key throws instead of hashing, so null cannot be added to a hashed collection
            // that uses this comparer.
            if (ReferenceEquals(obj, null))
            {
                throw new ArgumentNullException("obj");
            }

            return obj.GetHashCode();
        }
    }
}
