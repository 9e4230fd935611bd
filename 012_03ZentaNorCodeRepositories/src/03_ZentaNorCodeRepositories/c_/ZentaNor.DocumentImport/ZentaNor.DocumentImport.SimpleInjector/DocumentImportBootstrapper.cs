using System.Reflection;
using EnsureThat;
using ZentaNor.DocumentImport.Configuration;
using ZentaNor.DocumentImport.Helpers;
using ZentaNor.DocumentImport.Infrastructure;
using ZentaNor.DocumentImport.Interfaces;
using ZentaNor.DocumentImport.ReportGeneration;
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
        /// <summary>
        /// Gets the Document Import assembly name
        /// </summary>
        /// <returns>The Document Import assembly name if this library</returns>
        public static string GetDocumentImportAssemblyName()
        {
            return typeof(DocumentImportEventManager).Assembly.FullName!;
        }

        /// <summary>
        /// Attaches the document import services into the given <paramref name="container"/> using the
        /// <paramref name="externalConfiguration"/> for configuration which is provided by the caller of this method
        /// </summary>
        public static void RegisterDocumentImportServices(this Container container, Contracts.Interfaces.IDocumentImportConfiguration externalConfiguration)
        {

            Ensure.That(container, nameof(container)).IsNotNull();
            Ensure.That(externalConfiguration, nameof(externalConfiguration)).IsNotNull();

            container.RegisterSingleton<IImportSessionManager, ImportSessionManager>();
            container.RegisterSingleton<Interfaces.IImportManager, Infrastructure.ImportManager>();
            container.RegisterSingleton<Interfaces.ICreateEnvelopeService, CreateEnvelopeService>();
            container.RegisterSingleton<Interfaces.IImportJobFactory, ImportJobFactory>();
            container.RegisterSingleton<Interfaces.IFileSystemOperationWrapper, FileSystemOperationWrapper>();
            container.RegisterSingleton<IFileSystemEntryEntityHelper, FileSystemEntryEntityHelper>();
            container.RegisterSingleton<ISessionItemStatusHelper, SessionItemStatusHelper>();
            container.RegisterSingleton<IDocumentImportMaintenanceService, DocumentImportMaintenanceService>();
            container.RegisterSingleton<ITaskFactoryHelper, TaskFactoryHelper>();

            var importManagerEvents = new DocumentImportEventManager();
            container.RegisterInstance<IDocumentImportEventManager>(importManagerEvents);
            container.RegisterInstance<Contracts.Interfaces.IDocumentImportEvents>(importManagerEvents);
           
            container.RegisterSingleton<IImportReportGenerator, ImportReportGenerator>();
            container.RegisterSingleton<IImportReportWriter, NLogCsvImportReportWriter>();
            container.RegisterSingleton<IAuditService, AuditService>();
            container.RegisterSingleton<ISplunkService, SplunkService>();
            container.RegisterSingleton<IDocumentCleanupHelper, DocumentCleanupHelper>();
            container.Collection.Register<IDocumentValidator>(typeof(IDocumentValidator).Assembly);
            container.RegisterSingleton<IEmailMetadataJsonSerializer, EmailMetadataJsonSerializer>();

            foreach (var configuration in ConfigurationReader.Load(externalConfiguration))
            {
                var currentType = configuration.GetType();

                container.RegisterInstance(currentType, configuration);
                var interfaces = currentType.GetInterfaces();
                foreach (var currentInterface in interfaces)
                    container.RegisterInstance(currentInterface, configuration);
            }

            var jobs = container.GetTypesToRegister<Interfaces.IJob>(typeof(IJob).Assembly);

            foreach (var currentJob in jobs)
                container.Register(currentJob);

        }
       
    }
}
