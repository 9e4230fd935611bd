/*
 * Registers the NdClick client services as singletons mapped from interface to implementation.
 * These cover logging, document and file handling, the API and REST wrappers, DLP and enhanced
 * security, waiters, dialog wrappers, offline mode and download request processing.
 * OpenDialogHelper is registered under its concrete type only, so consumers must depend on that
 * class itself. The four module types at the end use the TypeRegistration overload without a
 * Lifestyle, leaving their lifestyle to that overload.
 */
using System.Collections.Generic;

using ZentaNor.IoC.Interfaces;
using ZentaNor.IoC.SimpleInjector;
using ZentaNor.NdClick.Contracts.Interfaces;
using ZentaNor.NdClick.Contracts.Interfaces.Api;
using ZentaNor.NdClick.Contracts.Interfaces.ModuleServices;
using ZentaNor.NdClickClient;
using ZentaNor.NdClickClient.Api;
using ZentaNor.NdClickClient.BusinessLogic.Infrastructure.ConcreteClasses;
using ZentaNor.NdClickClient.BusinessLogic.Infrastructure.Interfaces;
using ZentaNor.NdClickClient.ChromeExtension;
using ZentaNor.NdClickClient.ChromeExtension.Interfaces;
using ZentaNor.NdClickClient.Helpers;
using ZentaNor.NdClickClient.Services;
using ZentaNor.NdClickServer.Infrastructure.Helpers;
using ZentaNor.NdClickServer.Infrastructure.Implementations;
using ZentaNor.NdClickServer.Modules;

using SimpleInjector;

namespace ZentaNor.Client.IoCModules
{
    public class NdClickModule : BaseSimpleInjectorModule
    {
        /// <summary>
        /// The factory is only passed to the base, which exposes it as RegistrationsFactory below.
        /// </summary>
        public NdClickModule(ISimpleInjectorRegistrationFactory registrationsFactory)
            : base(registrationsFactory)
        {
        }

        /// <summary>
        /// Every call builds a fresh list. Because each mapped service is a singleton, one instance
        /// of Waiter, OfflineModeManager or any of the others is shared by all of its consumers for
        /// the container's lifetime. Any state they keep is therefore shared too. A second
        /// IDocumentUploaderRestApiService or similar service must not be added here without a
        /// condition, because the uploader and import modules already register that one
        /// conditionally.
        /// </summary>
        public override ICollection<IRegistration> GetRegistrations() => new List<IRegistration>
        {
            RegistrationsFactory.TypeRegistration<INdClickLogger, NdClickLogger>(Lifestyle.Singleton),
            RegistrationsFactory.TypeRegistration<INdClickFunctionality, NdClickFunctionality>(Lifestyle.Singleton),
            RegistrationsFactory.TypeRegistration<IDocumentManager, DocumentManager>(Lifestyle.Singleton),
            RegistrationsFactory.TypeRegistration<IFileManager, FileManager>(Lifestyle.Singleton),
            RegistrationsFactory.TypeRegistration<IContextInitializer, ContextInitializer>(Lifestyle.Singleton),
            RegistrationsFactory.TypeRegistration<IHostSettings, HostSettings>(Lifestyle.Singleton),
            RegistrationsFactory.TypeRegistration<IHelperFunctions, HelperFunctions>(Lifestyle.Singleton),
            RegistrationsFactory.TypeRegistration<IDocumentFunctions, DocumentFunctions>(Lifestyle.Singleton),
            RegistrationsFactory.TypeRegistration<IChromeExtensionFunctionality, ChromeExtensionFunctionality>(Lifestyle.Singleton),
            RegistrationsFactory.TypeRegistration<IUser, User>(Lifestyle.Singleton),
            RegistrationsFactory.TypeRegistration<IDocument, Document>(Lifestyle.Singleton),
            RegistrationsFactory.TypeRegistration<ICabinet, Cabinet>(Lifestyle.Singleton),
            RegistrationsFactory.TypeRegistration<IApiClient, ApiClient>(Lifestyle.Singleton),
            RegistrationsFactory.TypeRegistration<IDlp, Dlp>(Lifestyle.Singleton),
            RegistrationsFactory.TypeRegistration<IEnhancedSecurity, EnhancedSecurity>(Lifestyle.Singleton),
            RegistrationsFactory.TypeRegistration<IRestApiWrapper, RestApiWrapper>(Lifestyle.Singleton),
            RegistrationsFactory.TypeRegistration<IDLPManager, DLPManager>(Lifestyle.Singleton),
            RegistrationsFactory.TypeRegistration<IWaiter, Waiter>(Lifestyle.Singleton),
            RegistrationsFactory.TypeRegistration<IReleaseWaiterHelper, ReleaseWaiterHelper>(Lifestyle.Singleton),
            RegistrationsFactory.TypeRegistration<IDocumentOpenDialogWrapper, DocumentOpenDialogWrapper>(Lifestyle.Singleton),
            RegistrationsFactory.TypeRegistration<INdClickUploadFilesContainerSelectionDialogWrapper, NdClickUploadFilesContainerSelectionDialogWrapper>(
                Lifestyle.Singleton),
            RegistrationsFactory.TypeRegistration<OpenDialogHelper>(Lifestyle.Singleton),
            RegistrationsFactory.TypeRegistration<IDocumentService, DocumentService>(Lifestyle.Singleton),
            RegistrationsFactory.TypeRegistration<IOfflineModeManager, OfflineModeManager>(Lifestyle.Singleton),
            RegistrationsFactory.TypeRegistration<IDownloadRequestsProcessor, DownloadRequestsProcessor>(Lifestyle.Singleton),

            RegistrationsFactory.TypeRegistration<DocumentModule>(),

            RegistrationsFactory.TypeRegistration<RenviDexExtensionsModule>(),
            RegistrationsFactory.TypeRegistration<renviDexModule>(),
            RegistrationsFactory.TypeRegistration<StatusModule>()
        };
    }
}
