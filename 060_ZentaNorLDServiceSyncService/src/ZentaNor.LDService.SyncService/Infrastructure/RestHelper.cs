/*
 * Extension methods over REST client DTOs. HasAdminRightsForCabinet is true when any repository
 * lists a cabinet with the given Guid whose AdminType includes the FullAdmin flag. Only the first
 * cabinet with that Guid in each repository is examined. IsValsaLiaEnabledForRepository treats
 * only an explicit false as disabled. Both methods throw on null arguments, and the first also
 * throws on a blank cabinet id.
 */
using EnsureThat;
using ZentaNor.LDService.Common.Annotations;
using ZentaNor.LDService.SyncService.Infrastructure.Rest;
using ZentaNor.Rest.Contracts.Enums.V2;
using System;
using System.Linq;
using NdRepositoryInfo = ZentaNor.Rest.Client.DTO.NdRepositoryInfo;

namespace ZentaNor.LDService.SyncService.Infrastructure
{
    public static class RestHelper
    {
        public static bool HasAdminRightsForCabinet(
            [NotNull] this NdUserMembership userMembership,
            [NotNullOrWhiteSpace] string cabinetId)
        {
            Ensure.Any.IsNotNull(userMembership, nameof(userMembership));
            Ensure.String.IsNotNullOrWhiteSpace(cabinetId, nameof(cabinetId));

            return userMembership.Repositories.Any(
                ndCabinets =>
                {
                    var cabinet = ndCabinets.Cabinets.FirstOrDefault(c => c.Guid == cabinetId);

                    if (cabinet == null)
                    {
                        return false;
                    }

                    // HasFlag needs every FullAdmin bit set in AdminType; other admin types give
                    // false.
                    return cabinet.AdminType.HasFlag(CabinetAdminType.FullAdmin);
                });
        }

        public static bool IsValsaLiaEnabledForRepository([NotNull] this NdRepositoryInfo repositoryInfo)
        {
            Ensure.Any.IsNotNull(repositoryInfo, nameof(repositoryInfo));

            // Comparing with false rather than testing for true makes any value other than false
            // count as enabled.
            return repositoryInfo.ValsaLia != false;
        }
    }
}
