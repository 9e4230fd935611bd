/*
 * Declares one parameterless operation that arranges the repository folders.
 */
namespace ZentaNor.SyncClient.Common.Infrastructure.AbstractEntity
{
    public interface IRepositoryManager
    {
        void ArrangeRepositoriesFolders();
    }
}
