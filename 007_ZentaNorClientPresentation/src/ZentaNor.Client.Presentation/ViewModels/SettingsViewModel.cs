/*
 * Groups four settings sections into one dialog and decides how they are stored or dropped.
 * SaveCommand is only enabled while the host and proxy section reports valid proxy settings; Save
 * stores host and proxy, language and document notifications in turn, has the tray reload the
 * notification settings, then closes with true. Cancel reloads the host and proxy and the document
 * notification sections and closes with false.
 */
using System.Reactive.Linq;
using ZentaNor.Client.Common.Contracts.Interfaces;
using ZentaNor.Client.Presentation.Tools;
using ReactiveUI;

namespace ZentaNor.Client.Presentation.ViewModels
{
    /// <summary>
    /// The settings window of the tray: host and proxy, language, document notifications and the locations the dialogs
    /// open to. Saving stores every section, hands the document notifications on to the tray (NotifyViewModel) and closes
    /// the window; cancelling reloads what was stored.
    /// </summary>
    public class SettingsViewModel : DialogReactiveObject
    {
        private readonly NotifyViewModel notifyViewModel;

        public SettingsViewModel(HostAndProxySettingsViewModel hostAndProxySettings,
            LanguageSettingsViewModel languageSettings,
            DocumentNotificationsSettingsViewModel documentNotificationsSettings,
            NavigationSettingsViewModel navigationSettings,
            NotifyViewModel notifyViewModel,
            IExceptionLogger exceptionLogger)
        {
            this.notifyViewModel = notifyViewModel;
            HostAndProxySettings = hostAndProxySettings;
            LanguageSettings = languageSettings;
            DocumentNotificationsSettings = documentNotificationsSettings;
            NavigationSettings = navigationSettings;

            // WhenAnyValue gives the current value first and then each change, so the button
            // reflects ProxySettingsInvalid from the start and follows it afterwards.
            SaveCommand = ReactiveCommand.Create(HostAndProxySettings.WhenAnyValue(settings => settings.ProxySettingsInvalid).Select(invalid => !invalid))
                .OnExecuteCompletedSafe(_ => Save(), exceptionLogger);
            CancelCommand = ReactiveCommand.Create()
                .OnExecuteCompletedSafe(_ => Cancel(), exceptionLogger);
        }

        public HostAndProxySettingsViewModel HostAndProxySettings { get; }

        public LanguageSettingsViewModel LanguageSettings { get; }

        public DocumentNotificationsSettingsViewModel DocumentNotificationsSettings { get; }

        public NavigationSettingsViewModel NavigationSettings { get; }

        public IReactiveCommand<object> SaveCommand { get; }

        public IReactiveCommand<object> CancelCommand { get; }

        private void Save()
        {
            HostAndProxySettings.SaveAdvancedSettings();
            LanguageSettings.SaveSettings();
            DocumentNotificationsSettings.Save();
            // Runs after DocumentNotificationsSettings.Save so the tray reads the values just
            // stored.
            notifyViewModel.LoadDocumentNotificationsSettings();
            // If no close command is set the settings are still stored, but the window stays open.
            CloseDialogCommand?.Execute(true);
        }

        private void Cancel()
        {
            // Only these two sections are reloaded; language and navigation edits are not reset
            // here.
            HostAndProxySettings.ReloadAdvancedSettings();
            DocumentNotificationsSettings.Reload();
            // False lets the caller tell a cancel from a save.
            CloseDialogCommand?.Execute(false);
        }
    }
}
