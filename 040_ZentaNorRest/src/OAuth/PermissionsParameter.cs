/*
 * Wraps a sequence of Permission models as the "permissions" request parameter and hands the
 * sequence itself to the base class as its value.
 */
using ZentaNor.Rest.Contracts.Models.V2;
using ZentaNor.Rest.Infrastructure.RequestParameters;
using System.Collections.Generic;

namespace ZentaNor.Rest.V2.Parameters
{
    public class PermissionsParameter : RequestParameter<IEnumerable<Permission>>
    {
        public PermissionsParameter(IEnumerable<Permission> permissions) : base("permissions", permissions, false)
        {
        }
    }
}
