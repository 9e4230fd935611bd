/*
 * String-to-string Encrypt and Decrypt methods, plus a setter for an entropy key.
 */
namespace ZentaNor.Client.Common.Contracts.Interfaces
{
    public interface ICryptographer
    {
        string Encrypt(string plainText);
        string Decrypt(string cipherText);
        void InitEntropyKey(string key);
    }
}
