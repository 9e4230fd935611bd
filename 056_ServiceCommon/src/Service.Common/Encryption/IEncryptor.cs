/*
 * Contract for reversible string encryption, implemented by Encryptor.
 */
namespace ZentaNor.LDService.Common.Encryption
{
    public interface IEncryptor
    {
        string Encrypt(string data);
        string Decrypt(string data);
    }
}
