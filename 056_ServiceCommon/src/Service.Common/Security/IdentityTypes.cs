/*
 * Distinguishes user from group identities, with explicit values 0 and 1.
 */
namespace ZentaNor.LDService.Common.Security
{
    public enum IdentityTypes
    {
        User = 0,
        Group = 1
    }
}
