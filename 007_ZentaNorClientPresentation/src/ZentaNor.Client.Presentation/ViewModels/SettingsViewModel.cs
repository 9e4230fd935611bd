using System.Reactive.Linq;
using ZentaNor.Client.Common.Contracts.Interfaces;
using ZentaNor.Client.Presentation.Tools;
using ReactiveUI;

namespace ZentaNor.Client.Presentation.ViewModels
{
    /// <summary>
    /// The settings window of the tray: host and proxy, language, document notifications and the locations the dialogs
    /// open to. Saving stores every section and closes the window; cancelling reloads what was stored.
    /// </summary>
    public class SettingsViewModel : DialogReactiveObject
    {
        public SettingsViewModel(HostAndProxySettingsViewModel hostAndProxySettings,
            LanguageSettingsViewModel languageSettings,
            DocumentNotificationsSettingsViewModel documentNotificationsSettings,
            NavigationSettingsViewModel navigationSettings,
            IExceptionLogger exceptionLogger)
        {
            HostAndProxySettings = hostAndProxySettings;
            LanguageSettings = languageSettings;
            DocumentNotificationsSettings = documentNotificationsSettings;
            NavigationSettings = navigationSettings;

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
            CloseDialogCommand?.Execute(true);
        }

        private void Cancel()
        {
            HostAndProxySettings.ReloadAdvancedSettings();
            DocumentNotificationsSettings.Reload();
            CloseDialogCommand?.Execute(false);
        }
    }
}
