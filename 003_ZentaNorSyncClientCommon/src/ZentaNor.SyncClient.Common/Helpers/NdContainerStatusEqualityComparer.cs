/*
 * Treats two container statuses as equal when both the envelope id and the status match. Hashing
 * uses the id alone, which stays consistent with Equals, and a null object or null id falls back
 * to the comparer's own hash.
 */
using System.Collections.Generic;
using ZentaNor.Rest.Contracts.Models.V1;
using NdContainerStatus = ZentaNor.Rest.Client.DTO.NdContainerStatus;

namespace ZentaNor.SyncClient.Common.Helpers
{
    internal class NdContainerStatusEqualityComparer : IEqualityComparer<NdContainerStatus>
    {
        public bool Equals(NdContainerStatus x, NdContainerStatus y)
        {
            if (ReferenceEquals(x, y))
            {
                return true;
            }

            if (ReferenceEquals(x, null) || ReferenceEquals(y, null))
            {
                return false;
            }

            return x.ContainerEnvelopeId == y.ContainerEnvelopeId && x.Status == y.Status;
        }

        public int GetHashCode(NdContainerStatus obj)
        {
            return obj?.ContainerEnvelopeId?.GetHashCode() ?? GetHashCode();
        }
    }
}
