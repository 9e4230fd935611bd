/*
 * Contract for saving and reading a refresh token under a caller-chosen key.
 */
namespace ZentaNor.Client.Common.Interfaces
{
    public interface IProtectedStorageManager
    {
        void SaveRefreshToken(string key, string refreshToken);

        string GetRefreshToken(string key);
    }
}
