/*
 * Registers the document uploader services as singletons. The three configuration objects arrive
 * through the constructor and are registered as those exact instances, so every consumer shares
 * them. The REST API service is registered conditionally with !context.Handled. It is therefore
 * used only when no conditional registration evaluated earlier for IDocumentUploaderRestApiService
 * has already matched. One example is DocumentImportModule's registration for consumers in the
 * document import assembly. That fallback works only if the import module's registration is made
 * before this one.
 */
using System.Collections.Generic;

using ZentaNor.Client.Common.Contracts.Interfaces.DocumentUploaderIntegration;
using ZentaNor.Client.Common.DocumentUploaderIntegration;
using ZentaNor.Client.Dal.ConnectionManagement;
using ZentaNor.DocumentUploader;
using ZentaNor.DocumentUploader.Contracts.Interfaces;
using ZentaNor.DocumentUploader.DAL.LiteDB;
using ZentaNor.DocumentUploader.DAL.LiteDB.Interfaces;
using ZentaNor.DocumentUploader.Helpers;
using ZentaNor.DocumentUploader.Interfaces;
using ZentaNor.DocumentUploader.ParallelExecutor;
using ZentaNor.IoC.Interfaces;
using ZentaNor.IoC.SimpleInjector;

using SimpleInjector;
using ITaskFactoryHelper = ZentaNor.Client.Common.Contracts.Interfaces.ITaskFactoryHelper;
using TaskFactoryHelper = ZentaNor.Client.Common.Infrastructure.TaskFactoryHelper;

namespace ZentaNor.Client.IoCModules
{
    public class DocumentUploaderModule : BaseSimpleInjectorModule
    {
        /// <summary>
        /// Held unchanged from construction until GetRegistrations registers them.
        /// </summary>
        private readonly IDocumentUploaderConfiguration documentUploaderConfiguration;
        private readonly IParallelExecutorConfiguration parallelExecutorConfiguration;
        private readonly IParallelExecutorFactoryConfiguration parallelExecutorFactoryConfiguration;

        public DocumentUploaderModule(
            ISimpleInjectorRegistrationFactory registrationFactory,
            IDocumentUploaderConfiguration documentUploaderConfiguration,
            IParallelExecutorConfiguration parallelExecutorConfiguration,
            IParallelExecutorFactoryConfiguration parallelExecutorFactoryConfiguration)
            : base(registrationFactory)
        {
            this.documentUploaderConfiguration = documentUploaderConfiguration;
            this.parallelExecutorConfiguration = parallelExecutorConfiguration;
            this.parallelExecutorFactoryConfiguration = parallelExecutorFactoryConfiguration;
        }

        public override ICollection<IRegistration> GetRegistrations()
        {
            // ITaskFactoryHelper and TaskFactoryHelper here are the Client.Common types chosen by
            // the using aliases, whatever the DocumentUploader namespaces also contain.
            return new List<IRegistration>
            {
                RegistrationsFactory.InstanceRegistration(documentUploaderConfiguration, Lifestyle.Singleton),
                RegistrationsFactory.InstanceRegistration(parallelExecutorConfiguration, Lifestyle.Singleton),
                RegistrationsFactory.InstanceRegistration(parallelExecutorFactoryConfiguration, Lifestyle.Singleton),
                RegistrationsFactory.TypeRegistration<IMultipartDocumentUploaderFactory, MultipartDocumentUploaderFactory>(Lifestyle.Singleton),
                RegistrationsFactory.TypeRegistration<IDocumentUploaderStorageService, DocumentUploaderStorageService>(Lifestyle.Singleton),
                RegistrationsFactory.TypeRegistration<IDocumentUploaderDataContextFactory, DocumentUploaderDataContextFactory>(Lifestyle.Singleton),
                RegistrationsFactory.TypeRegistration<IParallelExecutorFactory, ParallelExecutorFactory>(Lifestyle.Singleton),
                RegistrationsFactory.TypeRegistration<IPartitionHelper, PartitionHelper>(Lifestyle.Singleton),
                RegistrationsFactory.TypeRegistration<ITaskFactoryHelper, TaskFactoryHelper>(Lifestyle.Singleton),
                RegistrationsFactory.TypeRegistration<IUploadLockManager, UploadLockManager>(Lifestyle.Singleton),
                RegistrationsFactory.TypeRegistration<IDocumentUploaderCleanupService, DocumentUploaderCleanupService>(Lifestyle.Singleton),
                RegistrationsFactory.ConditionalRegistration<IDocumentUploaderRestApiService, DocumentUploaderRestApiService>(
                    context => !context.Handled,
                    Lifestyle.Singleton),
                RegistrationsFactory.TypeRegistration<IMultipartDocumentUploaderHelper, MultipartDocumentUploaderHelper>(Lifestyle.Singleton),
            };
        }
    }
}
