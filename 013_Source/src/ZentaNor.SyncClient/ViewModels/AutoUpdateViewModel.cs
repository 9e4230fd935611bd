using System;
using ReactiveUI;
using ZentaNor.Client.Common.Contracts.Enums;
using ZentaNor.Client.Common.Contracts.Interfaces;
using ZentaNor.SyncClient.Properties;

namespace ZentaNor.SyncClient.ViewModels
{
    /// <summary>
    /// The answer of a check for updates started from the settings: the new version can be installed, or there is none.
    /// </summary>
    public class AutoUpdateViewModel : DialogReactiveObject
    {
        public AutoUpdateViewModel(IAutoUpdateManager autoUpdateManager)
        {
            IsNewVersionReady = autoUpdateManager.State == AutoUpdateState.NewVersionAvailable;
            Message = IsNewVersionReady
                ? string.Format(Resources.InstallNewVersionConfirmation, string.Empty).Replace("  ", " ")
                : Resources.NoNewVersionMessage;

            InstallNewVersionCommand = ReactiveCommand.Create();
            InstallNewVersionCommand.Subscribe(_ =>
            {
                autoUpdateManager.StartDownloadAndInstall();
                CloseDialogCommand?.Execute(null);
            });
        }

        public bool IsNewVersionReady { get; }

        public string Message { get; }

        public ReactiveCommand<object> InstallNewVersionCommand { get; }
    }
}
