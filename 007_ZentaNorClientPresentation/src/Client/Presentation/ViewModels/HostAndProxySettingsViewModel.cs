/*
 * Edits the server host and proxy settings behind a settings form and validates the proxy fields
 * through IDataErrorInfo. The constructor copies the stored values into local selections, which
 * the bound properties then change. Nothing reaches the stores until SaveAdvancedSettings writes
 * the differences and saves, and ReloadAdvancedSettings rereads the stores and discards the
 * selections. Read-only settings make the matching setters ignore input. The indexer, queried per
 * column by the binding, also sets ProxySettingsInvalid as a side effect.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Linq.Expressions;
using System.Reactive.Linq;
using ZentaNor.Client.Common.Contracts.netfx.System.Reactive;
using ZentaNor.Client.Common.Contracts.Interfaces;
using ZentaNor.Client.Common.Contracts.Models;
using ZentaNor.Client.Common.Infrastructure;
using ZentaNor.Client.Common.Contracts.Models.Messages;
using ZentaNor.Rest.Contracts;
using ZentaNor.Rest.Contracts.Enums;
using ReactiveUI;

namespace ZentaNor.Client.Presentation.ViewModels
{
  public class HostAndProxySettingsViewModel : ReactiveObject, IDataErrorInfo
  {
    private const int    MAX_PORT_NUMBER = 65535;
    private const string PROXY_HOST_PROPERTY = nameof(ProxyHost); 
    private const string PROXY_PORT_PROPERTY = nameof(ProxyPort);

    private readonly IEventStream                            globalEvents;
    private readonly IEnumerable<HostInfo>                   hosts;
    private readonly IHostSettings                           hostSettings;
    private readonly HostInfo                                initialHost;
    private readonly ISplunkEventsUploader                   splunkEventsUploader;
    private          HostInfo                                selectedHost;
    private readonly IProxySettings                          proxySettings;
    private          ProxyOptions                            selectedProxyOption;
    private          string                                  selectedProxyHost;
    private          int                                     selectedProxyPort;
    private          bool                                    proxySettingsInvalid;
    private          string                                  error;

    public HostAndProxySettingsViewModel(IHostSettingsProvider hostSettingsProvider,
                                         IEventStream globalEvents,
                                         IHostSettings hostSettings,
                                         ISplunkEventsUploader splunkEventsUploader)
    {
      this.globalEvents         = globalEvents;
      this.hostSettings         = hostSettings;
      this.splunkEventsUploader = splunkEventsUploader;
      proxySettings             = hostSettingsProvider.ProxySettings;
      hosts                     = hostSettingsProvider.HostSettings;
      initialHost               = hostSettingsProvider.GetCurrentSettings();
      selectedHost              = hostSettingsProvider.GetCurrentSettings();
      selectedProxyOption       = proxySettings.ProxyOptionSetting;
      selectedProxyHost         = proxySettings.ProxyHost;
      selectedProxyPort         = proxySettings.ProxyPort;

      ModifySelectedHostName();

      // ObservableForProperty fires only on later changes, not on subscription. Re-raising
      // ProxyHost and ProxyPort makes the binding query the indexer again, so errors appear or
      // clear with the new option. A host that is exactly empty under Proxy is flagged directly
      // instead, while a null host takes the re-raise branch.
      this.ObservableForProperty(x => x.ProxyOption)
          .Subscribe(_ =>
                     {
                       this.RaisePropertyChanged(vm => vm.IsProxyPortEnabled);
                       this.RaisePropertyChanged(vm => vm.IsProxyHostEnabled);
                       if (ProxyOption is ProxyOptions.Proxy && ProxyHost == string.Empty)
                       {
                         ProxySettingsInvalid = true;
                       }
                       else
                       {
                         this.RaisePropertyChanged(vm => vm.ProxyHost);
                         this.RaisePropertyChanged(vm => vm.ProxyPort);
                       }
                     });
    }

    private void LoadAdvancedSettings()
    {
      // Writes the backing fields directly, so no change notifications are raised. Resetting
      // selectedHost to initialHost makes IsHostChanged false.
      selectedHost        = initialHost;
      selectedProxyOption = proxySettings.ProxyOptionSetting;
      selectedProxyHost   = proxySettings.ProxyHost;
      selectedProxyPort   = proxySettings.ProxyPort;
    }

    private bool ValidateHostName(string value)
    {
      // Host names match case-insensitively, so a stored "ServerA" is accepted for a known
      // "servera".
      return Hosts.Any(host => host.Name.Equals(value, StringComparison.OrdinalIgnoreCase));
    }

    /// <summary>
    /// If hostName from registry missing in hosts - change hostName name to default.
    /// </summary>
    private void ModifySelectedHostName()
    {
      var hostFromSettings = hostSettings.Host;
      selectedHost.Name = ValidateHostName(hostFromSettings) ? hostFromSettings : (string)hostSettings.GetDefaultValue(nameof(IHostSettings.Host));
    }

    /// <summary>
    /// Compares references, not names, so assigning any different HostInfo instance counts as a
    /// change, even one with the same name.
    /// </summary>
    public bool IsHostChanged => ReferenceEquals(initialHost, selectedHost) == false;

    public void SaveAdvancedSettings()
    {
      if (IsHostChanged)
      {
        // Blocks until the pending upload finishes, before the logout is pushed and the host is
        // switched.
        splunkEventsUploader.Upload().Wait();
        // The logout carries the old host name, because hostSettings.Host is read here before it
        // is overwritten below.
        globalEvents.Push(new LogoutMessage
                          {
                            HostName = hostSettings.Host
                          });
        hostSettings.Host = selectedHost.Name;
      }

      if (ProxyOption != proxySettings.ProxyOptionSetting)
      {
        proxySettings.ProxyOptionSetting = ProxyOption;
      }

      // The comparison is case-insensitive, so a change only in letter case is not written.
      if (string.Compare(ProxyHost, proxySettings.ProxyHost, StringComparison.OrdinalIgnoreCase) != 0)
      {
        proxySettings.ProxyHost = ProxyHost;
      }

      if (ProxyPort != proxySettings.ProxyPort)
      {
        proxySettings.ProxyPort = ProxyPort;
      }

      hostSettings.Save();
      proxySettings.Save();
    }

    public void ReloadAdvancedSettings()
    {
      // The stores are reloaded first so that LoadAdvancedSettings copies the fresh values.
      hostSettings.Reload();
      proxySettings.Reload();
      LoadAdvancedSettings();
    }

    public IEnumerable<HostInfo> Hosts => hosts;

    public HostInfo SelectedHost
    {
      get => selectedHost;
      set
      {
        // When the host setting is read-only, the assignment is dropped silently and no
        // notification is raised.
        if (IsSelectHostControlEnabled)
        {
          this.RaiseAndSetIfChanged(ref selectedHost, value);
        }
      }
    }

    public bool IsSelectHostControlEnabled => !hostSettings.IsReadOnlySettings(nameof(hostSettings.Host));

    public ProxyOptions ProxyOption
    {
      get => selectedProxyOption;
      set
      {
        if (!hostSettings.IsReadOnlySettings(nameof(ProxyOption)))
        {
          this.RaiseAndSetIfChanged(ref selectedProxyOption, value);
        }
      }
    }

    /// <summary>
    /// Each proxy address field is enabled only for the Proxy option and only when its own setting
    /// is writable.
    /// </summary>
    public bool IsProxyHostEnabled =>
      !hostSettings.IsReadOnlySettings(PROXY_HOST_PROPERTY) && selectedProxyOption == ProxyOptions.Proxy;

    public bool IsProxyPortEnabled =>
      !hostSettings.IsReadOnlySettings(PROXY_PORT_PROPERTY) && selectedProxyOption == ProxyOptions.Proxy;

    public bool IsProxyOptionEnabled => !hostSettings.IsReadOnlySettings(nameof(ProxyOption));

    public string ProxyHost
    {
      get => selectedProxyHost;
      // The explicit names match the indexer's case labels, which keeps notifications and
      // validation keys aligned.
      set => this.RaiseAndSetIfChanged(ref selectedProxyHost, value, PROXY_HOST_PROPERTY);
    }

    public int ProxyPort
    {
      get => selectedProxyPort;
      set => this.RaiseAndSetIfChanged(ref selectedProxyPort, value, PROXY_PORT_PROPERTY);
    }

    public bool ProxySettingsInvalid
    {
      get => proxySettingsInvalid;
      set => this.RaiseAndSetIfChanged(ref proxySettingsInvalid, value);
    }

    public string Error => error;

    public string this[string columnName]
    {
      get
      {
        // Everything is recomputed on each query. With any option other than Proxy, both the
        // column error and Error are empty.
        error = string.Empty;
        string columnError = string.Empty;
        if (selectedProxyOption == ProxyOptions.Proxy)
        {
          var proxyHostError = IsProxyHostEnabled && ( string.IsNullOrWhiteSpace(selectedProxyHost) || !ProxyHelper.IsHostNameValid(selectedProxyHost) )
                                 ? Properties.Resources.InvalidUriException
                                 : null;
          // Only values above MAX_PORT_NUMBER are rejected; for example, 70000 yields
          // MaxPortNumberError. Error shows the port error only when the host has none, since the
          // host error wins below.
          var proxyPortError = IsProxyPortEnabled && selectedProxyPort > MAX_PORT_NUMBER
                                 ? Properties.Resources.MaxPortNumberError
                                 : null;
          error = proxyHostError ?? proxyPortError;
          switch (columnName)
          {
            case PROXY_HOST_PROPERTY:
              columnError = proxyHostError;
              break;
            case PROXY_PORT_PROPERTY:
              columnError = proxyPortError;
              break;
          }
        }

        // Marks the settings invalid on any error. Under Proxy they are also invalid when the host
        // is null or empty, even if the host field is read-only and so produced no error.
        ProxySettingsInvalid = !string.IsNullOrEmpty(error) || string.IsNullOrEmpty(selectedProxyHost) && selectedProxyOption == ProxyOptions.Proxy;

        return columnError;
      }
    }
  }
}
