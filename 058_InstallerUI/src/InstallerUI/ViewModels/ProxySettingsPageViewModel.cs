/*
 * Edits the service proxy choice: system proxy, no proxy, or an HTTP proxy with host and port.
 * SetProxyModel records a baseline and, when it is not the default, loads it into the properties.
 * Validate checks host and port only for an HTTP proxy and refreshes the summary text when
 * validation passes. GetProxyModel reads the baseline, so SetProxyModel must be called first.
 */
namespace ZentaNor.LDService.InstallerUI.ViewModels
{
    using System.Threading.Tasks;

    using Common.Enums;
    using Common.Models;
    using Properties;

    public class ProxySettingsPageViewModel : BaseViewModel
    {
        private ServiceProxyOptions proxyOption;
        private string proxyHost;
        private int proxyPort;
        /// <summary>
        /// Baseline whose host and port are kept when a non-HTTP option is chosen.
        /// </summary>
        private ProxyModel initialProxyModel;
        private string proxySettingsSummary;
        public ProxySettingsPageViewModel(Model model, IUiInteractionService uiInteractionService) : base(model, uiInteractionService)
        {
            SetProxy(ProxyModel.Default);
        }

        /// <summary>
        /// The baseline is always stored. The properties keep their defaults when the model equals
        /// ProxyModel.Default.
        /// </summary>
        public void SetProxyModel(ProxyModel proxyModel)
        {
            initialProxyModel = proxyModel;
            if (proxyModel == ProxyModel.Default)
            {
                return;
            }

            SetProxy(proxyModel);
        }

        private void SetProxy(ProxyModel proxyModel)
        {
            ProxyOption = proxyModel.ProxyOption;
            ProxyHost = proxyModel.ProxyHost;
            ProxyPort = proxyModel.ProxyPort;
        }

        /// <summary>
        /// For an HTTP proxy, &amp;&amp; stops after a host failure, so the port is not checked and
        /// only one error is shown. The summary changes only after a successful check.
        /// </summary>
        public override Task<bool> Validate()
        {
            var validated = true;
            if (ProxyOption == ServiceProxyOptions.HttpProxy)
            {
                validated = ValidateHost() && ValidatePort();
            }

            if (validated)
            {
                ProxySettingsSummary = GetProxySettingsSummary();
            }

            return Task.FromResult(validated);
        }

        private bool ValidateHost()
        {
            if (string.IsNullOrEmpty(ProxyHost) || System.Uri.CheckHostName(ProxyHost) == System.UriHostNameType.Unknown)
            {
                ShowError(Resources.HostNotValidValidationError);
                return false;
            }

            return true;
        }

        private bool ValidatePort()
        {
            if (!Helpers.ValidationHelper.ValidatePort(ProxyPort))
            {
                ShowError(Resources.PortIncorrectValidationError);
                return false;
            }

            return true;
        }

        /// <summary>
        /// For an HTTP proxy at host "proxy" and port 8080, this gives the HTTP caption followed by
        /// "proxy:8080".
        /// </summary>
        private string GetProxySettingsSummary()
        {
            switch(ProxyOption)
            {
                case ServiceProxyOptions.SystemProxy:
                    return Resources.SystemProxyCaption;
                case ServiceProxyOptions.NoProxy:
                    return Resources.NoProxyCaption;
                case ServiceProxyOptions.HttpProxy:
                    return string.Format("{0} {1}:{2}", Resources.HttpProxyCaption, ProxyHost, ProxyPort);
                default:
                    // Reached only for a ServiceProxyOptions value outside the three handled
                    // cases.
                    throw new System.InvalidOperationException("Unexpected proxy option.");
            }
        }

        /// <summary>
        /// For a non-HTTP option, the baseline host and port are carried over instead of the edited
        /// ones. Switching away from an HTTP proxy therefore does not overwrite the saved address.
        /// </summary>
        public ProxyModel GetProxyModel()
        {
            return ProxyOption != ServiceProxyOptions.HttpProxy
                ? new ProxyModel
                  {
                      ProxyOption = ProxyOption,
                      ProxyHost = initialProxyModel.ProxyHost,
                      ProxyPort = initialProxyModel.ProxyPort,
                  }
                : new ProxyModel
                  {
                      ProxyHost = ProxyHost, ProxyPort = ProxyPort, ProxyOption = ProxyOption,
                  };
        }

        public ServiceProxyOptions ProxyOption
        {
            get { return proxyOption; }
            set { RaiseAndSetIfChanged(ref proxyOption, value); }
        }

        public string ProxyHost
        {
            get { return proxyHost; }
            set { RaiseAndSetIfChanged(ref proxyHost, value); }
        }

        public int ProxyPort
        {
            get { return proxyPort; }
            set { RaiseAndSetIfChanged(ref proxyPort, value); }
        }

        public string ProxySettingsSummary
        {
            get { return proxySettingsSummary; }
            private set { RaiseAndSetIfChanged(ref proxySettingsSummary, value); }
        }
    }
}
