/*
 * Drives the installer window: Next, Back and Cancel move PageIndex over a fixed list of page view
 * models that all share one Model and UI service. Next validates the current page and, when
 * leaving the database page, fills the later pages from the stored settings on a worker task.
 * After the last page the bootstrapper engine plans and applies the bundle, and its PlanComplete
 * and ApplyComplete events drive the rest. Cancel, a failed plan and the end of apply all finish
 * through Close, which puts the result in the model and ends the UI.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Microsoft.Tools.WindowsInstallerXml.Bootstrapper;
using ZentaNor.LDService.Common.Helpers;
using ZentaNor.LDService.InstallerUI.Helpers;
using ZentaNor.LDService.InstallerUI.ViewModels;
using ZentaNor.LDService.Persistence;

namespace ZentaNor.LDService.InstallerUI
{
    /// <summary>
    /// The wizard's flow: its pages in order, each validated before the next one; once the database is chosen, the
    /// service's settings stored in it are handed to the pages (a new database leaves the pages' defaults); after the
    /// last page the bundle is planned and applied, then the service's settings are stored and the installer closes
    /// with the bundle's result.
    /// </summary>
    public class InstallerWindowViewModel : PropertyNotifyBase
    {
        private readonly Model model;
        private readonly IUiInteractionService uiInteractionService;
        /// <summary>
        /// Index into Pages, starting at 0 (terms of use); Back only lowers it while above 0 and
        /// OnNext only raises it below Pages.Count - 1, so CurrentPage stays in range.
        /// </summary>
        private int pageIndex;
        private bool isBusy;
        private string busyContent;
        private bool isUserInteraction;
        /// <summary>
        /// IsBusy is only set on the last page, so this flag is what stops a second Next from
        /// starting while an earlier OnNext is still awaiting validation or loading settings.
        /// </summary>
        private bool isNavigating;

        public InstallerWindowViewModel(Model model, IUiInteractionService uiInteractionService)
        {
            this.model = model;
            this.uiInteractionService = uiInteractionService;

            TermsOfUse = new TermsOfUsePageViewModel(model, uiInteractionService);
            InstallDirectory = new InstallDirectoryPageViewModel(model, uiInteractionService);
            ServiceLogonUser = new ServiceLogonUserPageViewModel(model, uiInteractionService);
            DatabaseConnection = new DatabaseConnectionPageViewModel(model, uiInteractionService);
            StorageLocation = new StorageLocationPageViewModel(model, uiInteractionService);
            DashboardPort = new DashboardPortPageViewModel(model, uiInteractionService);
            AdministrativeDashboard = new AdministrativeDashboardPageViewModel(model, uiInteractionService);
            GlobalFiltering = new GlobalFilteringPageViewModel(model, uiInteractionService);
            ProxySettings = new ProxySettingsPageViewModel(model, uiInteractionService);
            Smtp = new SmtpPageViewModel(model, uiInteractionService);
            // The order of this list is the order of the wizard; the pages after
            // DatabaseConnection are the ones LoadConfiguration overwrites when the user leaves
            // it.
            Pages = new List<BaseViewModel>
            {
                TermsOfUse, InstallDirectory, ServiceLogonUser, DatabaseConnection, StorageLocation, DashboardPort, AdministrativeDashboard,
                GlobalFiltering, ProxySettings, Smtp
            };

            // The finally resets the flag even when OnNext throws. Next is disabled while busy
            // and, on the terms page, until the terms are accepted.
            Next = new RelayCommand(async _ =>
            {
                if (isNavigating)
                {
                    return;
                }

                isNavigating = true;
                try
                {
                    await OnNext();
                }
                finally
                {
                    isNavigating = false;
                }
            }, _ => !IsBusy && (CurrentPage != TermsOfUse || TermsOfUse.IsTermOfUseAccepted));
            // Going back skips validation and does not reload settings.
            Back = new RelayCommand(_ => PageIndex--, _ => !IsBusy && PageIndex > 0);
            // Cancel closes at once with the cancelled code; nothing is planned or stored.
            Cancel = new RelayCommand(_ => Close(ErrorCodes.UserCancelled), _ => !IsBusy);

            // The engine raises these after the Plan and Apply calls started by OnNext and
            // OnPlanComplete.
            model.Bootstrapper.PlanComplete += (sender, e) => OnPlanComplete(e.Status);
            model.Bootstrapper.ApplyComplete += (sender, e) => OnApplyComplete(e.Status);
        }

        public TermsOfUsePageViewModel TermsOfUse { get; }
        public InstallDirectoryPageViewModel InstallDirectory { get; }
        public ServiceLogonUserPageViewModel ServiceLogonUser { get; }
        public DatabaseConnectionPageViewModel DatabaseConnection { get; }
        public StorageLocationPageViewModel StorageLocation { get; }
        public DashboardPortPageViewModel DashboardPort { get; }
        public AdministrativeDashboardPageViewModel AdministrativeDashboard { get; }
        public GlobalFilteringPageViewModel GlobalFiltering { get; }
        public ProxySettingsPageViewModel ProxySettings { get; }
        public SmtpPageViewModel Smtp { get; }

        public IList<BaseViewModel> Pages { get; }

        public ICommand Next { get; }
        public ICommand Back { get; }
        public ICommand Cancel { get; }

        public int PageIndex
        {
            get => pageIndex;
            set
            {
                // CurrentPage is derived from the index, so its change is raised only when the
                // index really changes.
                if (RaiseAndSetIfChanged(ref pageIndex, value))
                {
                    RaisePropertyChanged(nameof(CurrentPage));
                }
            }
        }

        public BaseViewModel CurrentPage => Pages[PageIndex];

        public bool IsBusy
        {
            get => isBusy;
            set => RaiseAndSetIfChanged(ref isBusy, value);
        }

        public string BusyContent
        {
            get => busyContent;
            set => RaiseAndSetIfChanged(ref busyContent, value);
        }

        public bool IsUserInteraction
        {
            get => isUserInteraction;
            set => RaiseAndSetIfChanged(ref isUserInteraction, value);
        }

        private async Task OnNext()
        {
            if (!await CurrentPage.Validate())
            {
                return;
            }

            // Runs each time Next leaves the database page, so going back and choosing again
            // reloads the settings and replaces edits made on the later pages. When reading fails,
            // the wizard stays on the database page.
            if (CurrentPage == DatabaseConnection)
            {
                try
                {
                    await Task.Run(LoadConfiguration);
                }
                catch (Exception e)
                {
                    CurrentPage.ShowAndLogError(e, "The service settings could not be read.");
                    return;
                }
            }

            if (PageIndex < Pages.Count - 1)
            {
                PageIndex++;
                return;
            }

            IsBusy = true;
            // An Unknown launch action is planned as Install; any other action is planned as
            // requested.
            model.Engine.Plan(model.Command.Action == LaunchAction.Unknown ? LaunchAction.Install : model.Command.Action);
        }

        private void LoadConfiguration()
        {
            var settingsManager = new ServiceSettingsManager();
            var dashboardUri = settingsManager.GetDashboardUri();
            var smtp = MigrationHelper.UpdateSmtpModelTo17(settingsManager.GetSmtp());

            StorageLocation.SetStorageLocation(settingsManager.GetStorageLocation());
            // Without a stored dashboard URI the port falls back to the model's default; a null
            // SMTP model leaves the SMTP page as it is.
            DashboardPort.Port = dashboardUri != null ? DashboardUriHelper.GetDashboardPort(dashboardUri) : Model.DefaultDashboardPort;
            Smtp.EmailNotificationsEnabled = settingsManager.GetIsEmailNotificationsEnabled();
            if (smtp != null)
            {
                Smtp.SetSmtpModel(smtp);
            }

            GlobalFiltering.SetFilterModel(settingsManager.GetGlobalFilter());
            ProxySettings.SetProxyModel(settingsManager.GetProxySettings());
        }

        private void OnPlanComplete(int status)
        {
            // A negative status means planning failed: the installer closes with that status and
            // nothing is applied.
            if (status < 0)
            {
                Close(status);
                return;
            }

            // The main window handle is passed so the engine's own windows have a parent.
            model.Engine.Apply(uiInteractionService.MainWindowHandle);
        }

        private void OnApplyComplete(int status)
        {
            // Settings are stored only after a successful apply; a failed apply closes with its
            // own status and writes nothing. If storing throws, the success status is replaced by
            // StoreConfigurationFailed so the installer still reports failure.
            if (status >= 0)
            {
                try
                {
                    DatabaseHelper.StoreConfiguration(
                        StorageLocation.StorageLocation,
                        DashboardUriHelper.GetDashboardUri(DashboardPort.Port),
                        Smtp.EmailNotificationsEnabled,
                        Smtp.GetSmtpModel(),
                        GlobalFiltering.GetFilterModel(),
                        model.Acl.ToList(),
                        ProxySettings.GetProxyModel(),
                        GlobalFiltering.IsFlexStoreFilteringChanged);
                }
                catch (Exception e)
                {
                    CurrentPage.ShowAndLogError(e, "The service settings could not be stored.");
                    status = ErrorCodes.StoreConfigurationFailed;
                }
            }

            Close(status);
        }

        private void Close(int result)
        {
            model.Result = result;
            // Clears the busy flag that OnNext set before planning.
            IsBusy = false;
            uiInteractionService.CloseUiAndExit();
        }

        private static class ErrorCodes
        {
            public const int UserCancelled = 1602;
            public const int StoreConfigurationFailed = 1603;
        }
    }
}
