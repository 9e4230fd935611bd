/*
 * Reads open state by cabinet id and item type, but writes it by cabinet id only.
 */
using ZentaNor.Client.Common.Contracts.Models;

namespace ZentaNor.Client.Common.Contracts.Interfaces
{
    public interface ICabinetTreeStateAdapter
    {
        bool GetOpenState(string cabinetId, StorageItemType itemType);
        void UpdateCabinetState(string cabinetId, bool state);
    }
}
