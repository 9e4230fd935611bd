/*
 * Get and set pairs for the stamp conflict dialog flag and the nullable default conflict behavior,
 * plus a read-only stamp location.
 */
using ZentaNor.Client.Common.Contracts.Models;

namespace ZentaNor.Client.Common.Contracts.Interfaces
{
    public interface IStampingSettingsAdapter
    {
        bool GetDontShowStampConflictDialog();
        void SetDontShowStampConflictDialog(bool value);
        OnConflictBehavior? GetOnConflictDefaultBehavior();
        void SetConflictDefaultBehavior(OnConflictBehavior? defaultBehavior);

        StampLocation GetStampLocation();
    }
}
