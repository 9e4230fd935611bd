/*
 * Compares document attributes by Id and Value only, ignoring every other member.
 */
using System.Collections.Generic;

namespace ZentaNor.Rest.Client.DTO
{
    public class NdDocumentAttributeEqualityComparerOnlyIdAndValue : IEqualityComparer<NdDocumentAttribute>
    {
        public bool Equals(NdDocumentAttribute x, NdDocumentAttribute y)
        {
            // Null on either side, even on both, counts as unequal.
            if (x == null || y == null)
                return false;

            return x.Id == y.Id && x.Value == y.Value;
        }

        public int GetHashCode(NdDocumentAttribute obj)
        {
            unchecked
            {
                // Multiplies the Id hash by 397 and XORs in the Value hash; unchecked lets the
                // product wrap instead of overflowing.
                return obj.Id.GetHashCode() * 397 ^ obj.Value.GetHashCode();
            }
        }
    }
}
