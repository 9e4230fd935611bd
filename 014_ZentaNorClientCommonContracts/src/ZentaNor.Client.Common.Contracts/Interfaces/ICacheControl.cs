/*
 * Loads cabinet data in stages: LoadUserCabinets returns the list that the two other Load methods
 * take as input, and each of these methods takes a cancellation token.
 */
using System.Collections.Generic;
using System.Threading;
using ZentaNor.Client.Common.Contracts.Models;
using ZentaNor.Rest.Contracts.Models;

namespace ZentaNor.Client.Common.Contracts.Interfaces
{
    public interface ICacheControl
    {
        OperationResult<List<CabinetInfo>> LoadUserCabinets(CancellationToken token);
        OperationResult LoadCabinetsInfo(List<CabinetInfo> userCabinets, CancellationToken token);
        OperationResult LoadCabinetsExtendedInfo(List<CabinetInfo> userCabinets, CancellationToken token);
        void ClearCachedItems();
    }
}
