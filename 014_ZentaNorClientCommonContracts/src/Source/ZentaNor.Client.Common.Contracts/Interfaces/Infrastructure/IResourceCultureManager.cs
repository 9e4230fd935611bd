/*
 * Declares a contract for applying a culture taken from the settings.
 */
namespace ZentaNor.Client.Common.Contracts.Interfaces.Infrastructure
{
    public interface IResourceCultureManager
    {
        void SetCultureFromSettings();
    }
}
