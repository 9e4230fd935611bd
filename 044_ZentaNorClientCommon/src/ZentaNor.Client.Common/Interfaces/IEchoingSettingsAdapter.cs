/*
 * Adapter contract for reading and writing stamp-conflict dialog preferences, including a nullable
 * default conflict behavior that can be left unset, plus three members marked Obsolete for
 * auto-update and stamp location.
 */
using System;
using ZentaNor.Client.Common.Models;

namespace ZentaNor.Client.Common.Interfaces
{
    public interface IEchoingSettingsAdapter
    {
        bool GetDontShowStampConflictDialog();

        void SetDontShowStampConflictDialog(bool value);

        OnConflictBehavior? GetOnConflictDefaultBehavior();

        void SetConflictDefaultBehavior(OnConflictBehavior? defaultBehavior);

        [Obsolete]
        bool GetAutoUpdate();

        [Obsolete]
        void SaveAutoUpdate(bool autoUpdateEnabled);

        [Obsolete]
        StampLocation GetStampLocation();
    }
}
