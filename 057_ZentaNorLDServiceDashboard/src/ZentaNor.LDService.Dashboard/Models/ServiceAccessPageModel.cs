/*
 * Lists the service users for the access page and tells the view which entry belongs to the
 * current user.
 */
using System;
using System.Collections.Generic;
using ZentaNor.LDService.Common.Security;
using ZentaNor.LDService.Dashboard.Services;

namespace ZentaNor.LDService.Dashboard.Models
{
    public class ServiceAccessPageModel : BasePageModel
    {
        public ServiceAccessPageModel(
            IUserIdentityService userIdentityService,
            IStorageService storageService)
            : base(storageService)
        {
            ServiceUsers = userIdentityService.GetServiceUsers();
        }

        public bool IsCurrentUser(ServiceUserModel serviceUserModel)
        {
            // Only identities of type User can match, and the name comparison ignores case.
            // CurrentUserName must be set first, because calling Equals on null throws.
            return serviceUserModel.IdentityType == IdentityTypes.User &&
                   CurrentUserName.Equals(serviceUserModel.Name, StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Not filled by the constructor; the caller assigns it.
        /// </summary>
        public string CurrentUserName { get; set; }
        public IList<ServiceUserModel> ServiceUsers { get; }
    }

    public class ServiceUserModel
    {
        public int Id { get; set; }
        public IdentityTypes IdentityType { get; set; }
        public string Name { get; set; }
        public List<string> ClaimsList { get; set; }
    }
}
