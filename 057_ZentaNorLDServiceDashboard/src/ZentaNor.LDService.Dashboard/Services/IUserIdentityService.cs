/*
 * Resolves the claims of an IPrincipal and manages service users by listing, adding with an
 * identity type and claims, and removing by id.
 */
namespace ZentaNor.LDService.Dashboard.Services
{
    #region Usings

    using System.Collections.Generic;
    using System.Security.Principal;

    using ZentaNor.LDService.Common.Annotations;
    using ZentaNor.LDService.Common.Security;
    using ZentaNor.LDService.Dashboard.Models;

    #endregion

    public interface IUserIdentityService
    {
        /// <summary>
        /// principal is marked NotNull; the claims come back as a sequence of strings.
        /// </summary>
        IEnumerable<string> GetPrincipalClaims([NotNull] IPrincipal principal);

        IList<ServiceUserModel> GetServiceUsers();

        ServiceUserModel AddServiceUser(string name, IdentityTypes identityType, List<string> claimsList);

        ServiceUserModel RemoveServiceUser(int id);
    }
}
