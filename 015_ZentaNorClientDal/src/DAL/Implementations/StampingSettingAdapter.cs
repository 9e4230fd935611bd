/*
 * Gives callers typed access to stamping settings, reading values directly from the injected
 * IStampingSettings. Each setter first asks whether the setting is read-only; if so, it returns
 * without changing anything, and otherwise it assigns the value and saves immediately, so every
 * successful set persists on its own.
 */
using ZentaNor.Client.Common.Contracts.Interfaces;
using ZentaNor.Client.Common.Contracts.Models;
using ZentaNor.Decorators;
using ZentaNor.Decorators.Contract;

namespace ZentaNor.Client.Dal
{
    public class StampingSettingsAdapter : IStampingSettingsAdapter
    {
        private readonly IStampingSettings stampingSettings;

        public StampingSettingsAdapter(IStampingSettings stampingSettings) => this.stampingSettings = stampingSettings;

        [TraceLogCallDecorator]
        public bool GetDontShowStampConflictDialog() => this.stampingSettings.DontShowStampConflictDialog;

        [TraceLogCallDecorator]
        public void SetDontShowStampConflictDialog(bool value)
        {
            // A read-only setting makes the call a silent no-op: no exception and no save.
            if (this.stampingSettings.IsReadOnlySettings(nameof(this.stampingSettings.DontShowStampConflictDialog)))
                return;
            this.stampingSettings.DontShowStampConflictDialog = value;
            this.stampingSettings.Save();
        }

        [TraceLogCallDecorator]
        public OnConflictBehavior? GetOnConflictDefaultBehavior() => this.stampingSettings.OnConflictDefaultBehaviorSetting;

        [TraceLogCallDecorator]
        public void SetConflictDefaultBehavior(OnConflictBehavior? defaultBehavior)
        {
            // The read-only key here is the literal "OnConflictDefaultBehavior", not the property
            // name OnConflictDefaultBehaviorSetting.
            if (this.stampingSettings.IsReadOnlySettings("OnConflictDefaultBehavior"))
                return;
            // Null is accepted and stored as-is.
            this.stampingSettings.OnConflictDefaultBehaviorSetting = defaultBehavior;
            this.stampingSettings.Save();
        }

        [TraceLogCallDecorator]
        public StampLocation GetStampLocation() => this.stampingSettings.StampingLocationSetting;
    }
}
