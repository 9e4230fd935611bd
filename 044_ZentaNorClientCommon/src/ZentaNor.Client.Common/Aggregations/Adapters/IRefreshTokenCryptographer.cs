/*
 * Encrypt takes a token string and Decrypt a cipher token string; both return strings.
 */
namespace ZentaNor.Client.Common.Interfaces
{
    public interface IRefreshTokenCryptographer
    {
        string Encrypt(string token);
        string Decrypt(string cipherToken);
    }
}
