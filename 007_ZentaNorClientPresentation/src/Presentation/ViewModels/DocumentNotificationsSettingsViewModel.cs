/*
 * Mirrors document notification settings from an adapter into bindable flags and writes user
 * changes back to it. The constructor copies each value and each enabled state once and derives
 * the upload-in-progress state. Only then does it subscribe, and each subscription passes a
 * property to the adapter only while that setting's enabled flag is true. Upload-in-progress
 * depends on upload-start: turning upload-start off forces it off and disables it, and a read-only
 * setting pins it to the stored value. Reload and Save forward to the adapter.
 */
using System;
using ZentaNor.Client.Common.Contracts.Interfaces;
using ZentaNor.Client.Common.Extensions;
using ZentaNor.Client.Presentation.Properties;
using ReactiveUI;
using System.Reactive.Linq;

namespace ZentaNor.Client.Presentation.ViewModels
{
    public class DocumentNotificationsSettingsViewModel : ViewModelReactiveObject
    {
        private bool checkInNotification;
        private bool checkOutNotification;
        private bool uploadInProgressNotification;
        private bool uploadStartNotification;
        private bool uploadSuccessfulNotification;
        private bool isUploadInProgressNotificationEnabled;
        private bool isUploadInProgressNotificationSettingsReadOnly;
        /// <summary>
        /// Stored upload-in-progress value from the adapter, used to restore the checkbox when the
        /// setting is read-only and upload-start is on.
        /// </summary>
        private bool uploadInProgressNotificationRegistryValue;
        private string uploadInProgressDisabledStateToolTip;
        private readonly IDocumentNotificationsSettingsAdapter documentNotificationsSettingsAdapter;

        public DocumentNotificationsSettingsViewModel(IDocumentNotificationsSettingsAdapter documentNotificationsSettingsAdapter)
        {
            this.documentNotificationsSettingsAdapter = documentNotificationsSettingsAdapter;
            CheckInNotification = documentNotificationsSettingsAdapter.CheckInNotification;
            CheckOutNotification = documentNotificationsSettingsAdapter.CheckOutNotification;
            UploadStartNotification = documentNotificationsSettingsAdapter.UploadStartNotification;
            uploadInProgressNotificationRegistryValue = documentNotificationsSettingsAdapter.UploadInProgressNotification;
            // In-progress starts on only when both upload-start and the stored in-progress value
            // are on; for example, start false and stored true gives false.
            UploadInProgressNotification = UploadStartNotification && uploadInProgressNotificationRegistryValue;
            UploadSuccessfulNotification = documentNotificationsSettingsAdapter.UploadSuccessfulNotification;
            IsCheckInNotificationEnabled = documentNotificationsSettingsAdapter.IsCheckInNotificationSettingsEnabled();
            IsCheckOutNotificationEnabled = documentNotificationsSettingsAdapter.IsCheckOutNotificationSettingsEnabled();
            IsUploadStarNotificationEnabled = documentNotificationsSettingsAdapter.IsUploadStartNotificationSettingsEnabled();
            IsUploadSuccessfulNotificationEnabled = documentNotificationsSettingsAdapter.IsUploadSuccessfulNotificationSettingsEnabled();
            // Read-only means the adapter does not allow editing upload-in-progress; the
            // recalculation uses this to pin the value and disable the control.
            isUploadInProgressNotificationSettingsReadOnly = !documentNotificationsSettingsAdapter.IsUploadInProgressNotificationSettingsEnabled();
            // Settles the in-progress value, its enabled flag and its tooltip before subscribing.
            // Each WhenAnyValue emits the current value on subscription and passes it to the
            // adapter when its setting is enabled.
            RecalculateUploadInProgressNotificationSettingsState();
            InitializeSubscriptions();
        }

        private void InitializeSubscriptions()
        {
            // Each Where tests the setting's enabled flag at the time of the change, not the new
            // value; a disabled setting still updates the property but never reaches the adapter.
            this.WhenAnyValue(vm => vm.CheckInNotification)
                .Where(vm => IsCheckInNotificationEnabled)
                .Subscribe(settingValue =>
                {
                    documentNotificationsSettingsAdapter.CheckInNotification = settingValue;
                })
                .DisposeWith(this);
            this.WhenAnyValue(vm => vm.CheckOutNotification)
                .Where(vm => IsCheckOutNotificationEnabled)
                .Subscribe(settingValue =>
                {
                    documentNotificationsSettingsAdapter.CheckOutNotification = settingValue;
                })
                .DisposeWith(this);
            // IsUploadInProgressNotificationEnabled changes at run time through the recalculation,
            // so whether in-progress changes reach the adapter depends on the current upload-start
            // and read-only state.
            this.WhenAnyValue(vm => vm.UploadInProgressNotification)
                .Where(vm => IsUploadInProgressNotificationEnabled)
                .Subscribe(settingValue =>
                {
                    documentNotificationsSettingsAdapter.UploadInProgressNotification = settingValue;
                })
                .DisposeWith(this);
            this.WhenAnyValue(vm => vm.UploadSuccessfulNotification)
                .Where(vm => IsUploadSuccessfulNotificationEnabled)
                .Subscribe(settingValue =>
                {
                    documentNotificationsSettingsAdapter.UploadSuccessfulNotification = settingValue;
                })
                .DisposeWith(this);
            this.WhenAnyValue(vm => vm.UploadStartNotification)
                .Where(vm => IsUploadStarNotificationEnabled)
                .Subscribe(settingValue =>
                {
                    documentNotificationsSettingsAdapter.UploadStartNotification = settingValue;
                    // Upload-start drives the in-progress state, so that state is recalculated
                    // after each change forwarded to the adapter.
                    RecalculateUploadInProgressNotificationSettingsState();
                })
                .DisposeWith(this);
        }

        /// <summary>
        /// Derives the in-progress value, its enabled flag and the tooltip from upload-start and
        /// the read-only flag. Start off: in-progress is false and disabled, and the tooltip names
        /// the start dependency unless the setting is read-only. Start on and read-only:
        /// in-progress takes the stored value, is disabled, and gets the read-only tooltip. Start
        /// on and editable: in-progress keeps its current value and is enabled.
        /// </summary>
        private void RecalculateUploadInProgressNotificationSettingsState()
        {
            if (!UploadStartNotification)
            {
                // Set before the enabled flag is updated. When upload-start is switched off on an
                // editable setting, the enabled flag is still true here, so the in-progress
                // subscription passes false to the adapter before the control is disabled.
                UploadInProgressNotification = false;
            }
            else if (isUploadInProgressNotificationSettingsReadOnly)
            {
                UploadInProgressNotification = uploadInProgressNotificationRegistryValue;
            }

            IsUploadInProgressNotificationEnabled = !isUploadInProgressNotificationSettingsReadOnly && UploadStartNotification;
            // The read-only tooltip is used whenever the control is disabled and the setting is
            // read-only; otherwise the upload-start explanation is assigned, including while the
            // control is enabled.
            UploadInProgressDisabledStateToolTip = !IsUploadInProgressNotificationEnabled && isUploadInProgressNotificationSettingsReadOnly 
                ? Resources.DocumentNotificationSettingsDisabledToolTip 
                : Resources.UploadInProgressNotificationIsDisabledBecauseUploadStartIsDisabledToolTip;
        }
        
        public void Reload()
        {
            documentNotificationsSettingsAdapter.ReloadSettings();
        }

        public void Save()
        {
            documentNotificationsSettingsAdapter.SaveSettings();
        }

        public bool CheckInNotification
        {
            get => checkInNotification;
            set => this.RaiseAndSetIfChanged(ref checkInNotification, value);
        }

        public bool CheckOutNotification
        {
            get => checkOutNotification;
            set => this.RaiseAndSetIfChanged(ref checkOutNotification, value);
        }

        public bool UploadInProgressNotification
        {
            get => uploadInProgressNotification;
            set => this.RaiseAndSetIfChanged(ref uploadInProgressNotification, value);
        }

        public bool UploadStartNotification
        {
            get => uploadStartNotification;
            set => this.RaiseAndSetIfChanged(ref uploadStartNotification, value);
        }

        public bool UploadSuccessfulNotification
        {
            get => uploadSuccessfulNotification;
            set => this.RaiseAndSetIfChanged(ref uploadSuccessfulNotification, value);
        }

        /// <summary>
        /// Set once in the constructor; these raise no change notification.
        /// </summary>
        public bool IsCheckInNotificationEnabled { get; private set; }

        public bool IsCheckOutNotificationEnabled { get; private set; }

        public bool IsUploadStarNotificationEnabled { get; private set; }

        public bool IsUploadSuccessfulNotificationEnabled { get; private set; }

        public bool IsUploadInProgressNotificationEnabled
        {
            get => isUploadInProgressNotificationEnabled;
            set => this.RaiseAndSetIfChanged(ref isUploadInProgressNotificationEnabled, value);
        }

        public string UploadInProgressDisabledStateToolTip
        {
            get => uploadInProgressDisabledStateToolTip;
            set => this.RaiseAndSetIfChanged(ref uploadInProgressDisabledStateToolTip, value);
        }
    }
}
