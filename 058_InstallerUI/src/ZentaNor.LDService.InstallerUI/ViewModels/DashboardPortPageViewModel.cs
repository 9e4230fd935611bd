/*
 * Page model for the dashboard port. The port reads and writes the shared Model directly, and
 * validation checks the port and the model's URL ACL before the wizard moves on.
 */
using System.Threading.Tasks;
using ZentaNor.LDService.Common.Helpers;
using ZentaNor.LDService.InstallerUI.Helpers;
using ZentaNor.LDService.InstallerUI.Properties;

namespace ZentaNor.LDService.InstallerUI.ViewModels {
    public class DashboardPortPageViewModel : BaseViewModel {
        public DashboardPortPageViewModel(Model model, IUiInteractionService uiInteractionService)
            : base(model, uiInteractionService) {
        }

        public int Port {
            get => Model.ServiceDashboardPort;
            // The settings URL is derived from the port, so a change notifies both properties;
            // setting the same value raises nothing.
            set {
                if (value != Model.ServiceDashboardPort) {
                    Model.ServiceDashboardPort = value;
                    RaisePropertyChanged();
                    RaisePropertyChanged(nameof(DashboardSettingsUrl));
                }
            }
        }

        /// <summary>
        /// Overrides the async wrapper itself, so these light checks run on the calling thread
        /// without Task.Run.
        /// </summary>
        public override Task<bool> Validate() {
            if (ValidationHelper.ValidatePort(Port) && !string.IsNullOrWhiteSpace(Model.ServiceDashboardUrlAcl)) {
                return Task.FromResult(true);
            }

            ShowError(Resources.WebUIUriNotValid);

            return Task.FromResult(false);
        }

        public string DashboardSettingsUrl => DashboardUriHelper.GetDashboardLocalUri(Port) + "settings";
    }
}
