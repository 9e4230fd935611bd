/*
 * Cache switches plus two lifetimes that are plain integers with no unit in the type.
 */
namespace ZentaNor.Client.Common.Contracts.Interfaces
{
    public interface ICacheSettings
    {
        bool LoadOnStart { get; set; }
        int ContentLifetime { get; set; }
        int SettingsLifetime { get; set; }
        bool CacheFavoriteWorkspaces { get; set; }
    }
}
