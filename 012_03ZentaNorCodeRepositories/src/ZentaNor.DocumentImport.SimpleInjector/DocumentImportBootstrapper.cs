using System;
using System.Reflection;
using EnsureThat;
using ZentaNor.DocumentImport.Configuration;
using ZentaNor.DocumentImport.Helpers;
using ZentaNor.DocumentImport.Infrastructure;
using ZentaNor.DocumentImport.Interfaces;
using ZentaNor.DocumentImport.Jobs;
using ZentaNor.DocumentImport.Jobs.Maintenance;
using ZentaNor.DocumentImport.ReportGeneration;
using ZentaNor.DocumentImport.Validators;
using SimpleInjector;
using IDocumentImportMaintenanceService = ZentaNor.DocumentImport.Contracts.Interfaces.IDocumentImportMaintenanceService;
using IImportSessionManager = ZentaNor.DocumentImport.Contracts.Interfaces.IImportSessionManager;

namespace ZentaNor.DocumentImport.SimpleInjector
{
    /// <summary>
    /// This class provides functionality for bootstrapping the library into SimpleInjector container.
    /// </summary>
    public static class DocumentImportBootstrapper
    {
        // The suite is built as one library, so its assembly holds every program's types (the WPF views among them):
        // the validators and jobs of document import are named here rather than looked up in the whole assembly.
        private static readonly Type[] DocumentValidatorTypes =
        {
            typeof(ChecksumValidator), typeof(DatesValidator), typeof(EmailMetadataValidator),
            typeof(ExtensionValidator), typeof(NameValidator), typeof(ProfileAttributesValidator)
        };

        private static readonly Type[] JobTypes =
        {
            typeof(StartImportSessionJob), typeof(ImportFolderJob), typeof(ImportDocumentJob),
            typeof(RetryImportDocumentJob), typeof(RetryParentFolderJob), typeof(PurgeImportSessionJob)
        };

        /// <summary>
        /// Gets the Document Import assembly name
        /// </summary>
        /// <returns>The Document Import assembly name if this library</returns>
        public static string GetDocumentImportAssemblyName()
        {
            // FullName includes the version, culture and public key token, not only the simple
            // name.
            return typeof(DocumentImportEventManager).Assembly.FullName!;
        }

        /// <summary>
        /// Attaches the document import services into the given <paramref name="container"/> using the
        /// <paramref name="externalConfiguration"/> for configuration which is provided by the caller of this method
        /// </summary>
        public static void RegisterDocumentImportServices(this Container container, Contracts.Interfaces.IDocumentImportConfiguration externalConfiguration)
        {

            // Both checks throw before anything is registered, so a null argument leaves the
            // container untouched.
            Ensure.That(container, nameof(container)).IsNotNull();
            Ensure.That(externalConfiguration, nameof(externalConfiguration)).IsNotNull();

            // Singletons: one instance serves the whole container lifetime.
            container.RegisterSingleton<IImportSessionManager, ImportSessionManager>();
            container.RegisterSingleton<Interfaces.IImportManager, Infrastructure.ImportManager>();
            container.RegisterSingleton<Interfaces.ICreateEnvelopeService, CreateEnvelopeService>();
            container.RegisterSingleton<Interfaces.IImportJobFactory, ImportJobFactory>();
            container.RegisterSingleton<Interfaces.IFileSystemOperationWrapper, FileSystemOperationWrapper>();
            container.RegisterSingleton<IFileSystemEntryEntityHelper, FileSystemEntryEntityHelper>();
            container.RegisterSingleton<ISessionItemStatusHelper, SessionItemStatusHelper>();
            container.RegisterSingleton<IDocumentImportMaintenanceService, DocumentImportMaintenanceService>();
            container.RegisterSingleton<ITaskFactoryHelper, TaskFactoryHelper>();

            // A single instance is registered under both interfaces. Events raised through the
            // manager therefore reach subscribers of IDocumentImportEvents; registering the type
            // twice would create two unconnected objects.
            var importManagerEvents = new DocumentImportEventManager();
            container.RegisterInstance<IDocumentImportEventManager>(importManagerEvents);
            container.RegisterInstance<Contracts.Interfaces.IDocumentImportEvents>(importManagerEvents);
           
            container.RegisterSingleton<IImportReportGenerator, ImportReportGenerator>();
            container.RegisterSingleton<IImportReportWriter, NLogCsvImportReportWriter>();
            container.RegisterSingleton<IAuditService, AuditService>();
            container.RegisterSingleton<ISplunkService, SplunkService>();
            container.RegisterSingleton<IDocumentCleanupHelper, DocumentCleanupHelper>();
            // Consumers receive all listed validators as one collection, in array order. A new
            // validator must be added to DocumentValidatorTypes.
            container.Collection.Register<IDocumentValidator>(DocumentValidatorTypes);
            container.RegisterSingleton<IEmailMetadataJsonSerializer, EmailMetadataJsonSerializer>();

            // Each configuration object is registered under its concrete type and every interface
            // it implements, so consumers can depend on any of them. SimpleInjector rejects a
            // second registration of the same type unless overriding is allowed.
            foreach (var configuration in ConfigurationReader.Load(externalConfiguration))
            {
                var currentType = configuration.GetType();

                container.RegisterInstance(currentType, configuration);
                var interfaces = currentType.GetInterfaces();
                foreach (var currentInterface in interfaces)
                    container.RegisterInstance(currentInterface, configuration);
            }

            // Register uses the transient lifestyle, so each resolve creates a new job. A new job
            // type must be added to JobTypes.
            foreach (var currentJob in JobTypes)
                container.Register(currentJob);

        }
       
    }
}
