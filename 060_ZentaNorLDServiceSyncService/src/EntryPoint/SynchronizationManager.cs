/*
 * Hosts the service's runtime. Initialize prepares the database, points NLog's database targets at
 * decrypted connection strings, builds and verifies a SimpleInjector container, and configures
 * Hangfire. Start then opens the OWIN dashboard and launches the Hangfire job server. Initialize
 * must come before Start, because Start resolves everything from the container Initialize creates.
 * Hangfire is configured through GlobalConfiguration and GlobalJobFilters, so those settings are
 * process-wide rather than tied to this instance. The web app handle, job server and container are
 * owned here and released in Dispose.
 */
using System;
using Hangfire;
using Hangfire.Dashboard;
using Hangfire.SimpleInjector;
using Hangfire.SqlServer;
using Microsoft.Owin.Hosting;
using ZentaNor.LDService.Common;
using ZentaNor.LDService.Common.Exceptions;
using ZentaNor.LDService.Common.Helpers;
using ZentaNor.LDService.Common.Logger;
using ZentaNor.LDService.Dashboard.Services;
using ZentaNor.LDService.Dashboard.Services.Adapters;
using ZentaNor.LDService.Persistence;
using ZentaNor.LDService.SyncService.Dashboard;
using ZentaNor.LDService.SyncService.Dashboard.Adapters;
using ZentaNor.LDService.SyncService.Infrastructure;
using ZentaNor.LDService.SyncService.Infrastructure.Extensions;
using ZentaNor.LDService.SyncService.Infrastructure.Interception;
using ZentaNor.LDService.SyncService.Infrastructure.Interfaces;
using NLog;
using NLog.Targets;
using SimpleInjector;
using SimpleInjector.Lifestyles;
using System.Data.Entity.Validation;
using ZentaNor.LDService.SyncService.JobFilters;

namespace ZentaNor.LDService.SyncService
{
  public class SynchronizationManager : Disposable
    {
        private IJobServerService jobServerService;
        private IDisposable webApplication;
        private Container container;
        /// <summary>
        /// Set at the end of Dispose; later calls skip the cleanup.
        /// </summary>
        private bool disposed;

        public void Initialize()
        {
            PersistenceHelper.InitializeDatabase(false);
            InitializeNLog();
            InitializeIoCContainer();
        }

        private static void InitializeNLog()
        {
            // Overwrites the connection string of the "database" target from NLog's loaded
            // configuration. If that target is missing, the cast yields null and the assignment
            // throws. If the target is not a DatabaseTarget, the cast throws and initialization
            // stops.
            var connectionString = ConnectionStringProvider.GetDecryptedConnectionString("NLogDb");
            var databaseTarget = (DatabaseTarget)LogManager.Configuration.FindTargetByName("database");
            databaseTarget.ConnectionString = connectionString;
            // The Audit target gets a connection string only when audit logging is enabled;
            // otherwise it keeps whatever the configuration file holds.
            if (EnvironmentHelper.EnableAuditLogs)
            {
                var auditConnectionString = ConnectionStringProvider.GetDecryptedConnectionString("AuditDb");
                var auditDatabaseTarget = (DatabaseTarget)LogManager.Configuration.FindTargetByName("Audit");
                auditDatabaseTarget.ConnectionString = auditConnectionString;
            }
        }

        private void InitializeIoCContainer()
        {
            container = new Container();
            // Scoped services live for one async scope, which the OWIN middleware opens per web
            // request; resolving them with no active scope throws.
            container.Options.DefaultScopedLifestyle = new AsyncScopedLifestyle();

            container.RegisterSingleton<IIdentityManager, IdentityManager>();
            container.RegisterSingleton<IServiceSettingsManager, ServiceSettingsManager>();
            // dashboard dependency
            container.RegisterSingleton<ISendEmailService, SendEmailService>();
            container.RegisterSingleton<IEmailRenderer, EmailsRenderer>();
            container.RegisterSingleton<ITaskHelper>(() => new TaskHelper());
            container.RegisterSingleton<ILoggerProvider>(() => LoggerProvider.Default);

            // synchronization dependency
            container.RegisterSingleton<IFileSystem, FileSystem>();
            container.RegisterSingleton<IStorageLocation, StorageLocation>();
            container.RegisterSingleton<ISynchronizationFilter, SynchronizationFilter>();
            container.RegisterSingleton<IStorageContextFactory, StorageContextFactory>();
            // Register without a lifestyle is transient, so each resolution creates a new adapter.
            container.Register<IOperationalDradaZoAdapter, OperationalDradaZoAdapter>();

            // Each predicate limits its interceptor to IOperationalDradaZoAdapter, so no other
            // service is wrapped by these three.
            container.InterceptWith<UnauthenticatedErrorInterceptor>(serviceType => serviceType == typeof(IOperationalDradaZoAdapter));
            container.InterceptWith<RetryHttpErrorsInterceptor>(serviceType => serviceType == typeof(IOperationalDradaZoAdapter));
            container.InterceptWith<RestLastSyncInterceptor>(serviceType => serviceType == typeof(IOperationalDradaZoAdapter));

            container.RegisterSingleton<IAccessTokenProvider, AccessTokenProvider>();
            container.RegisterSingleton<IOperationalDradaZosFactory, OperationalDradaZosFactory>();

            // These are registered explicitly as singletons. Otherwise, once unregistered concrete
            // types are resolved automatically, they would be created as transient.
            container.RegisterSingleton<UnauthenticatedErrorInterceptor>();
            container.RegisterSingleton<RetryHttpErrorsInterceptor>();
            container.RegisterSingleton<RestLastSyncInterceptor>();


            container.RegisterSingleton<IStorageService, StorageService>();
            container.RegisterSingleton<IStorageServiceAdapter, StorageServiceAdapter>();
            container.RegisterSingleton<ICredentialsService, CredentialsService>();
            container.RegisterSingleton<ICredentialsServiceAdapter, CredentialsServiceAdapter>();
            container.RegisterSingleton<ISettingsService, SettingsService>();
            container.RegisterSingleton<ISettingsServiceAdapter, SettingsServiceAdapter>();
            container.RegisterSingleton<IUserIdentityService, UserIdentityService>();
            container.RegisterSingleton<IUserIdentityServiceAdapter, UserIdentityServiceAdapter>();
            container.RegisterSingleton<ILogService, LogService>();
            container.RegisterSingleton<IServiceMonitorAdapter, ServiceMonitorAdapter>();
            container.RegisterSingleton<IServiceMonitor, ServiceMonitor>();
            container.RegisterSingleton<IProxyService, ProxyService>();
            container.RegisterSingleton<IProxyServiceAdapter, ProxyServiceAdapter>();

            // Transient registration. The parameterless BackgroundJobClient constructor reads
            // Hangfire's current JobStorage, which only exists after InitializeHangfire runs.
            container.Register<IBackgroundJobClient>(() => new BackgroundJobClient());
            // Container for background jobs.
            container.RegisterSingleton<IBackgroundJobServerFactory, BackgroundJobServerFactory>();
            container.RegisterSingleton<IServiceJobFactory, ServiceJobFactory>();
            container.RegisterSingleton<IJobServerService, JobServerService>();
            container.Register<IFailedJobsService, FailedJobsService>();
            container.Register<IFailedJobsServiceAdapter, FailedJobsServiceAdapter>();
            container.RegisterSingleton<IHangfireSetStorage, HangfireSetStorage>();
            container.Register<IJobServicePreRunner, JobServicePreRunner>();

            // Nancy modules are registered here so that Verify also checks their dependencies
            // before any request arrives.
            var dashboardModules = DashboardBootstrapper.GetModules();
            foreach (var moduleRegistration in dashboardModules)
            {
                container.Register(moduleRegistration.ModuleType);
            }

            // Must run before Verify. Verification builds every registration, including
            // BackgroundJobClient, and that needs the SQL Server storage set up here.
            InitializeHangfire();

            container.Verify();
        }

        private void InitializeHangfire()
        {
            string connectionString = ConnectionStringProvider.GetDecryptedConnectionString("HangfireConnectionString");

            // Hangfire neither creates nor migrates its schema with these options, so its tables
            // must already exist in that database.
            var options = new SqlServerStorageOptions
            {
                DisableGlobalLocks = true,
                UseRecommendedIsolationLevel = true,
                PrepareSchemaIfNecessary = false,
                EnableHeavyMigrations = false
            };
            // When the setting is null, the storage keeps its own default batch timeout.
            if (EnvironmentHelper.HangfireSqlServerStorageCommandBatchMaxTimeout != null)
            {
                // New Hangfire SqlServer Storage bug workaround.
                // v1.7.4 throws System.TimeoutException: 'SqlCommand Timeout Expired after 30 seconds.'
                // because >= 1.7.3 batches DB commands and set a 30 seconds time limit.
                // Can be reproduced when cabinet synchronization job runs over 30 seconds.
                options.CommandBatchMaxTimeout = EnvironmentHelper.HangfireSqlServerStorageCommandBatchMaxTimeout;
            }

            // This allows the jobs to resolve PerScopedLifestyle services without having to pass the Scope object around.
            // It is important that the jobs do no other work that could touch components in a PerScopeLifestyle scope when using jobs this way, 
            // as this would break the purpose for AsyncScopedLifestyle.
            container.Options.ResolveUnregisteredConcreteTypes = true;

            // UseActivator makes Hangfire create job classes through this container. Jobs are
            // stored with simple assembly names in the 1.7 data format. The metric list decides
            // which counters the Hangfire dashboard shows.
            GlobalConfiguration.Configuration
                .SetDataCompatibilityLevel(CompatibilityLevel.Version_170)
                .UseSimpleAssemblyNameTypeSerializer()
                .UseRecommendedSerializerSettings()
                .UseSqlServerStorage(connectionString, options)
                .UseNLogLogProvider()
                .UseActivator(new SimpleInjectorJobActivator(container))
                .UseDashboardMetric(SqlServerStorage.ActiveConnections)
                .UseDashboardMetric(SqlServerStorage.TotalConnections)
                .UseDashboardMetric(DashboardMetrics.AwaitingCount)
                .UseDashboardMetric(DashboardMetrics.DeletedCount)
                .UseDashboardMetric(DashboardMetrics.EnqueuedAndQueueCount)
                .UseDashboardMetric(DashboardMetrics.EnqueuedCountOrNull)
                .UseDashboardMetric(DashboardMetrics.FailedCount)
                .UseDashboardMetric(DashboardMetrics.ProcessingCount)
                .UseDashboardMetric(DashboardMetrics.RecurringJobCount)
                .UseDashboardMetric(DashboardMetrics.RetriesCount)
                .UseDashboardMetric(DashboardMetrics.ScheduledCount)
                .UseDashboardMetric(DashboardMetrics.SucceededCount)
                .UseDashboardMetric(DashboardMetrics.ServerCount)
                .UseDashboardMetric(DashboardMetrics.FailedCountOrNull)
                ;

            // Receives the exception types for which automatic retry of a failed job is turned
            // off.
            GlobalJobFilters.Filters.Add(new DisableAutomaticRetryAttribute(typeof(AuthenticationException),
                                                                            typeof(DetachedCabinetException),
                                                                            typeof(DbEntityValidationException)));
            // Global filters apply to every job this process performs.
            GlobalJobFilters.Filters.Add(new LogServiceExceptionsAttribute());
            GlobalJobFilters.Filters.Add(new CabinetSyncJobsTrackerAttribute());
            GlobalJobFilters.Filters.Add(new CabinetFailedSyncJobsTrackerAttribute());
        }

        public void Start()
        {
            // The dashboard starts before the job server, so it is already reachable while the
            // pre-runner cleans up jobs.
            StartWebUiApplication();
            StartHangfire();
        }

      private void StartHangfire()
        {
            // Remove all timed-out jobs from processing state and blocked by global lock
            container.GetInstance<IJobServicePreRunner>().Execute();

            // The job server reference is kept so Dispose can release it. The pre-runner above is
            // transient and is resolved only for that one call.
            jobServerService = container.GetInstance<IJobServerService>();
            jobServerService.Start();
        }

        private void StartWebUiApplication()
        {
            var serviceSettingsManager = container.GetInstance<IServiceSettingsManager>();
            var serviceUri = serviceSettingsManager.GetDashboardUri();
            var startup = new OwinStartup(container);
            // WebApp.Start calls startup.Configuration once to build the pipeline; the returned
            // handle keeps the listener open until disposed.
            webApplication = WebApp.Start(serviceUri, startup.Configuration);
        }

        protected override void Dispose(bool disposing)
        {
            // Repeated Dispose calls do nothing after the first one.
            if (!disposed)
            {
                if (disposing)
                {
                    // The order is web UI, then job server, then container, so the container
                    // outlives both consumers. The null-conditional calls handle fields that Start
                    // or Initialize never set.
                    webApplication?.Dispose();
                    webApplication = null;

                    ((IDisposable)jobServerService)?.Dispose();
                    jobServerService = null;

                    container?.Dispose();
                    container = null;
                }
            }

            disposed = true;
        }
    }
}
