/*
 * Supplies the user id that the per-user import calls take.
 */
namespace ZentaNor.DocumentImport.Contracts.Interfaces
{
    public interface IUserInfoProvider
    {
        string GetCurrentUserId();
    }
}
