/*
 * Lets the user choose one of the configured hosts. The initial selection is the host whose name
 * matches the current settings, or null if none does. ChangeHostCommand runs ChangeHost. If the
 * choice differs from the starting host, it logs out a signed-in user or closes any open browser
 * login forms, then saves the new host and logs the action. The dialog closes in every case.
 */
using ZentaNor.Client.Common.Contracts.Interfaces;
using ZentaNor.Client.Common.Contracts.Models.Messages;
using ZentaNor.Client.Common.Contracts.netfx.System.Reactive;
using ZentaNor.Client.Presentation.Tools;
using ZentaNor.SyncClient.Common.Helpers;
using ZentaNor.SyncClient.Common.Infrastructure.AbstractEntity;
using ZentaNor.SyncClient.Views;
using ReactiveUI;
using System.Collections.Generic;
using System.Linq;
using System.Windows;

namespace ZentaNor.SyncClient.ViewModels
{
  public class HostWindowViewModel : DialogReactiveObject
  {
    private readonly IHostSettings hostSettings;
    private readonly IEventStream globalEvents;
    private readonly IUserAdapter userAdapter;
    private readonly HostViewModel initialHost;
    private readonly IActionLogger actionLogger;

    public IEnumerable<HostViewModel> Hosts { get; }

    public HostViewModel SelectedHost { get; set; }

    public ReactiveCommand<object> ChangeHostCommand { get; }

    public HostWindowViewModel(IHostSettingsProvider hostSettingsProvider,
      IHostSettings       hostSettings,
      IEventStream        globalEvents,
      IUserAdapter        userAdapter,
      IExceptionLogger    exceptionLogger,
      IActionLogger       actionLogger)
    {
      actionLogger.Log(ActionTextHelper.UserActionInitHostWindowsMessage);

      this.hostSettings = hostSettings;
      this.globalEvents = globalEvents;
      this.userAdapter  = userAdapter;
      this.actionLogger = actionLogger;

      // ToList creates the HostViewModel instances once, so SelectedHost and initialHost point at
      // the same objects the view enumerates.
      Hosts        = hostSettingsProvider.HostSettings.Select(host => new HostViewModel(host.Name)).ToList();
      SelectedHost = initialHost = Hosts.FirstOrDefault(host => host.Name == hostSettingsProvider.GetCurrentSettings().Name);

      ChangeHostCommand = ReactiveUI.ReactiveCommand.Create()
                                    .OnExecuteCompletedSafe(_ => ChangeHost(), exceptionLogger);
    }

    private void ChangeHost()
    {
      // Compares names, so choosing the original host again only closes the dialog. If initialHost
      // is null, any selection counts as a change.
      if (initialHost?.Name != SelectedHost.Name)
      {
        if (userAdapter.GetCurrentUserId().HasResult)
        {
          globalEvents.Push(new LogoutMessage());
        }
        else
        {
          // With no user signed in, there is nothing to log out, so any open browser login forms
          // are closed instead.
          foreach (var window in Application.Current.Windows.OfType<DefaultBrowserLoginForm>())
          {
            window.Close();
          }
        }

        // Saved after the logout message has been pushed or the login forms have been closed.
        hostSettings.Host = SelectedHost.Name;
        hostSettings.Save();
        actionLogger.Log(ActionTextHelper.UserActionHostChangedMessage);
      }

      // Executed whether or not the host changed, always with a null parameter.
      CloseDialogCommand.Execute(null);
    }
  }
}
