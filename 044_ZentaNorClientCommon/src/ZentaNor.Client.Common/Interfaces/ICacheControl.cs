namespace ZentaNor.Client.Common.Interfaces
{
    using System.Threading;

    using ZentaNor.Rest.Client;
    using ZentaNor.Rest.Client.DTO;

    public interface ICacheControl
    {
        OperationResult<NdCabinetInfo[]> LoadUserCabinets(CancellationToken token);

        /// <summary>
        /// Takes the same cabinet array type that LoadUserCabinets returns. Both calls accept a
        /// cancellation token.
        /// </summary>
        OperationResult LoadCabinetsProfile(NdCabinetInfo[] userCabinets, CancellationToken token);

        /// <summary>
        /// Loads cabinet additional info, that cannot be received via client side
        /// i.e. information about version reads/writes
        /// and adds loaded information to cache
        /// </summary>
        OperationResult LoadCabinetsExtendedInfo(NdCabinetInfo[] userCabinets, CancellationToken token);

        void ClearCachedItems();
    }
}
