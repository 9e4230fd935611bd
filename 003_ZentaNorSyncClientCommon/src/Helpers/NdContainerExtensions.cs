/*
 * Walks ParentContainer links upward to the first cabinet and returns its envelope id, or null if
 * the chain ends without reaching one.
 */
namespace ZentaNor.SyncClient.Common.Helpers
{
    using ZentaNor.SyncClient.Common.DAL.Models;

    public static class NdContainerExtensions
    {
        public static string GetCabinetId(this NdContainer container)
        {
            if (container == null)
            {
                return null;
            }

            return container.ContainerType == NdSyncContainerType.Cabinet
                ? container.EnvelopeId
                : container.ParentContainer.GetCabinetId();
        }
    }
}
