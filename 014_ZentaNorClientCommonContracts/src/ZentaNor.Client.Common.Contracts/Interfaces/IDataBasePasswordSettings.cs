/*
 * Exposes one read-only string, DataBaseProtectionPassword.
 */
namespace ZentaNor.Client.Common.Contracts.Interfaces
{
    public interface IDataBasePasswordSettings
    {
        string DataBaseProtectionPassword { get; }
    }
}
