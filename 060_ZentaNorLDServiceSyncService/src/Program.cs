/*
 * Runs the sync service through Topshelf, either as a Windows service or from the console. On
 * start it constructs a SynchronizationManager, initializes it and starts it; on stop it disposes
 * it. Before installation it registers the event log source. A DEBUG-only method seeds an
 * administrators group and default service settings into the database.
 */
using NLog;
using System.Diagnostics;
using System.Linq;
using ZentaNor.LDService.Dashboard.Services;
using ZentaNor.LDService.Persistence;
using ZentaNor.LDService.SyncService.Infrastructure;
using Topshelf;
using LdServiceStorageContext = ZentaNor.LDService.Persistence.LdServiceStorageContext;

namespace ZentaNor.LDService.SyncService
{
    static class Program
    {
        const string ServiceWindowsServiceName = "ZentaNor.valsaLia.SyncService";
        /// <summary>
        /// Event source name, created under the Application log before installation.
        /// </summary>
        const string ServiceEventSource = "ZentaNor valsaLia";

        static void Main(string[] args)
        {
           HostFactory.Run(x =>
            {
                // Runs as part of installation, where the administrative rights that
                // EventLog.CreateEventSource needs are normally present.
                x.BeforeInstall(configurator =>
                { 
                    CreateEventSource();
                });
                x.Service<SynchronizationManager>(s =>
                {
                    s.ConstructUsing(() => new SynchronizationManager());
                    // Initialize and Start share one start callback, so an exception in either
                    // makes the service start fail.
                    s.WhenStarted(sm =>
                    {
                        sm.Initialize();
                        sm.Start();
                    });
                    s.WhenStopped(sm => sm.Dispose());
                });
                // Topshelf prompts for the service account credentials at install time.
                x.RunAsPrompt();
                x.StartAutomaticallyDelayed();
                x.SetServiceName(ServiceWindowsServiceName);

                // Windows starts this service only after the SQL Server and event log services.
                x.DependsOnMsSql();
                x.DependsOnEventLog();

                x.UseNLog();
            });
        }

        private static void CreateEventSource()
        {
            if (!EventLog.SourceExists(ServiceEventSource))
            {
                EventLog.CreateEventSource(ServiceEventSource, "Application");
            }
        }

        /// <summary>
        /// Calls to this method are compiled only in builds that define DEBUG.
        /// </summary>
        [Conditional("DEBUG")]
        private static void InitializeDebugDatabase() // seed default admin group and some settings
        {
            using (var storage = new LdServiceStorageContext.LdServiceStorageDbContext())
            {
                var administratorsGroup = new LdServiceStorageContext.Models.ServiceUser
                {
                    Id = 1,
                    IdentityType = Common.Security.IdentityTypes.Group,
                    Name = Common.Security.PredefinedGroupNames.ServiceAdministratorsGroupName,
                    ClaimsList = new LdServiceStorageContext.Models.UserClaimsList
                    {
                        "AdminClaim",
                        "ViewClaim",
                    },
                };

                // The name check keeps reruns from adding the group twice.
                if (!storage.ServiceUsers.Any(su => su.Name == administratorsGroup.Name))
                {
                    storage.ServiceUsers.Add(administratorsGroup);
                    storage.SaveChanges();
                }
                
                // Avoid insert settings in the second time.
                if (storage.ServiceSettings.Any()) return;

                // These are local development defaults, written once into an empty settings table.
                var settingsMgr = new ServiceSettingsManager();
                settingsMgr.SetStorageLocation(@"C:\work\valsaLia");
                settingsMgr.SetDashboardUri("http://+:9090");
                settingsMgr.SetSmtp(new LdServiceStorageContext.Models.Smtp
                {
                    Server = "mail.example",
                    Port = 25,
                    UseDefaultCredentials = true,
                    From = @"your_email@mail.example",
                    To = @"your_email@mail.example",
                });
            }
        }
    }
}
