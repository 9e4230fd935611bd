/*
 * Holds the LoginRepoID string; unlike the sibling settings interfaces, it doesn't extend
 * IBaseSettings.
 */
namespace ZentaNor.Client.Common.Interfaces
{
    public interface ILoginSettings
    {
        string LoginRepoID { get; set; }
    }
}
