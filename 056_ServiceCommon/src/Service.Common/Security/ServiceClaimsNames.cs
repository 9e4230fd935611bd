/*
 * Claim type names for view and admin access; each value equals its own identifier name.
 */
namespace ZentaNor.LDService.Common.Security
{
    public static class ServiceClaimsNames
    {
        public const string ViewClaim = nameof(ViewClaim);
        public const string AdminClaim = nameof(AdminClaim);
    }
}
