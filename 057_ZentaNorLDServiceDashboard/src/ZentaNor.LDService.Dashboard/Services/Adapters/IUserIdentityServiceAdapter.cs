/*
 * Extends the user identity contract with add and remove overloads for service users that also
 * take a non-blank userName and return a ServiceUserModel.
 */
namespace ZentaNor.LDService.Dashboard.Services.Adapters
{
    #region Usings

    using System.Collections.Generic;

    using ZentaNor.LDService.Common.Annotations;
    using ZentaNor.LDService.Common.Security;
    using ZentaNor.LDService.Dashboard.Models;

    #endregion

    public interface IUserIdentityServiceAdapter : IUserIdentityService
    {
        /// <summary>
        /// identityType and claimsList are unannotated; only name and userName are declared
        /// non-blank.
        /// </summary>
        ServiceUserModel AddServiceUser([NotNullOrWhiteSpace] string name, IdentityTypes identityType,
            List<string> claimsList, [NotNullOrWhiteSpace] string userName);

        ServiceUserModel RemoveServiceUser(int id, [NotNullOrWhiteSpace] string userName);
    }
}
