/*
 * Wires up document import. GetRegistrations first runs the document import bootstrapper directly
 * against the container, and then returns its own registrations. The default application settings
 * are used twice: as the IDocumentImportSettings instance and as the source of the bootstrapper's
 * configuration. For consumers in the document import assembly, IDocumentUploaderRestApiService
 * resolves to DocumentImportRestApiService. DocumentUploaderModule supplies the fallback for all
 * other consumers through its !context.Handled condition.
 */
using System.Collections.Generic;

using EnsureThat;
using ZentaNor.Client.BusinessLogic.DocumentImport;
using ZentaNor.Client.Common.Contracts.Interfaces;
using ZentaNor.Client.DocumentImport;
using ZentaNor.DocumentImport.Contracts.Interfaces;
using ZentaNor.DocumentImport.DAL.LiteDB;
using ZentaNor.DocumentImport.DAL.LiteDB.Interfaces;
using ZentaNor.DocumentImport.SimpleInjector;
using ZentaNor.DocumentUploader.Contracts.Interfaces;
using ZentaNor.IoC.Interfaces;
using ZentaNor.IoC.SimpleInjector;

using SimpleInjector;

namespace ZentaNor.Client.IoCModules
{
    public class DocumentImportModule : BaseSimpleInjectorModule
    {
        private readonly Container container;

        public DocumentImportModule(ISimpleInjectorRegistrationFactory registrationFactory, Container container)
            : base(registrationFactory)
        {
            // EnsureThat throws at construction on a null container, before GetRegistrations can
            // use it.
            this.container = Ensure.Any.IsNotNull(container, nameof(container));
        }

        public override ICollection<IRegistration> GetRegistrations()
        {
            var configuration = new DocumentImportConfiguration(Common.Properties.Settings.Default);
            // This registers into the container as a side effect of GetRegistrations, not through
            // the returned list, so it happens before that list is applied.
            DocumentImportBootstrapper.RegisterDocumentImportServices(container, configuration);

            // Captured for the conditional predicate below, which compares it with the full name
            // of the consuming class's assembly.
            var documentImportAssemblyName = DocumentImportBootstrapper.GetDocumentImportAssemblyName();

            return new List<IRegistration>
            {
                RegistrationsFactory.InstanceRegistration<IDocumentImportSettings>(Common.Properties.Settings.Default),
                RegistrationsFactory.TypeRegistration<IDocumentImportDataContextFactory, DocumentImportDataContextFactory>(Lifestyle.Singleton),
                RegistrationsFactory.TypeRegistration<IDocumentImportStorageService, DocumentImportStorageService>(Lifestyle.Singleton),
                RegistrationsFactory.TypeRegistration<IDocumentImportRestApiService, DocumentImportRestApiService>(Lifestyle.Singleton),
                RegistrationsFactory.TypeRegistration<IDocumentImportService, DocumentImportService>(Lifestyle.Singleton),
                RegistrationsFactory.TypeRegistration<IUserInfoProvider, UserInfoProvider>(Lifestyle.Singleton),
                RegistrationsFactory.ConditionalRegistration<IDocumentUploaderRestApiService, DocumentImportRestApiService>(
                    context => context.Consumer.ImplementationType.Assembly.FullName == documentImportAssemblyName,
                    Lifestyle.Singleton)
            };
        }

        /// <summary>
        /// The settings are copied once into read-only bools, so a later change to the settings
        /// object is not seen by this configuration.
        /// </summary>
        private class DocumentImportConfiguration : IDocumentImportConfiguration
        {
            public DocumentImportConfiguration(IDocumentImportSettings settings)
            {
                IsEnabled = settings.DocumentImportEnabled;
                AllowEmptyFolders = settings.DocumentImportAllowEmptyFolders;
                AllowImportToClosedAttributes = settings.AllowImportToClosedAttributes;
            }

            public bool IsEnabled { get; }

            public bool AllowEmptyFolders { get; }

            public bool AllowImportToClosedAttributes { get; }
        }
    }
}
