/*
 * Builds the container registrations for the REST client layer: the helper, facade, OAuth, client
 * and formatter services, then one registration per versioned controller contract, all with the
 * singleton lifestyle. Most services go through the module's registrations factory. The
 * controllers are listed as contract-to-implementation pairs and turned into TypeRegistration
 * objects afterwards. The finished list is returned to the caller, which applies it to the
 * container. The two IProgressTracker entries depend on their order, because the second is a
 * fallback for whatever the first did not claim.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ZentaNor.Client.BusinessLogic.Rest;
using ZentaNor.Client.DocumentImport;
using ZentaNor.IoC.Interfaces;
using ZentaNor.IoC.SimpleInjector;
using ZentaNor.Rest;
using ZentaNor.Rest.Contracts;
using ZentaNor.Rest.Contracts.Controllers;
using ZentaNor.Rest.Contracts.Controllers.NdThread;
using ZentaNor.Rest.Contracts.Controllers.V1;
using ZentaNor.Rest.Contracts.Controllers.V2;
using ZentaNor.Rest.Infrastructure;
using ZentaNor.Rest.Infrastructure.ContentFormatters;
using ZentaNor.Rest.Infrastructure.Helpers;
using ZentaNor.Rest.Infrastructure.Helpers.Interfaces;
using ZentaNor.Rest.Infrastructure.Interfaces;
using ZentaNor.Rest.NdThread;
using ZentaNor.Rest.NdThread.Controllers;
using ZentaNor.Rest.V1;
using ZentaNor.Rest.V1.Controllers;
using ZentaNor.Rest.V1.Controllers.Helpers;
using ZentaNor.Rest.V1.Parameters.Helpers;
using ZentaNor.Rest.V2;
using ZentaNor.Rest.V2.Controllers;

namespace ZentaNor.Client.IoCModules
{
    using SimpleInjector = global::SimpleInjector;

    public class RestModule : BaseSimpleInjectorModule
    {
        public RestModule(ISimpleInjectorRegistrationFactory registrationsFactory)
            : base(registrationsFactory)
        {
        }

        /// <summary>
        /// Each call builds a fresh list. Nothing is cached between calls, so calling it twice
        /// yields two separate sets of registration objects.
        /// </summary>
        public override ICollection<IRegistration> GetRegistrations()
        {
            // Each entry in this list is created by the factory with the singleton lifestyle, so
            // the container keeps one instance per registration.
            var registrations = new List<IRegistration>
            {
                RegistrationsFactory.TypeRegistration<IFilterExtensionsHelper, FilterExtensionsHelper>(SimpleInjector.Lifestyle.Singleton),
                RegistrationsFactory.TypeRegistration<IOAuthLocker, OAuthLocker>(SimpleInjector.Lifestyle.Singleton),
                RegistrationsFactory.TypeRegistration<IV1Facade, V1Facade>(SimpleInjector.Lifestyle.Singleton),
                RegistrationsFactory.TypeRegistration<IV2Facade, V2Facade>(SimpleInjector.Lifestyle.Singleton),
                RegistrationsFactory.TypeRegistration<INdThreadFacade, NdThreadFacade>(SimpleInjector.Lifestyle.Singleton),
                RegistrationsFactory.TypeRegistration<IRestApiFacade, RestApiFacade>(SimpleInjector.Lifestyle.Singleton),
                RegistrationsFactory.TypeRegistration<IRequestBuilderFactory, RequestBuilderFactory>(SimpleInjector.Lifestyle.Singleton),
                RegistrationsFactory.TypeRegistration<IContentFormattersFactory, ContentFormattersFactory>(SimpleInjector.Lifestyle.Singleton),
                RegistrationsFactory.TypeRegistration<ParameterHelper>(SimpleInjector.Lifestyle.Singleton),
                RegistrationsFactory.TypeRegistration<ExecutionHelper>(SimpleInjector.Lifestyle.Singleton),
                RegistrationsFactory.ConditionalRegistration<IProgressTracker, DocumentImportProgressTracker>(
                    context => context.Consumer.ImplementationType == typeof(DocumentImportRestApiService),
                    SimpleInjector.Lifestyle.Singleton),
                RegistrationsFactory.ConditionalRegistration<IProgressTracker, UploadProgressTracker>(context => !context.Handled, SimpleInjector.Lifestyle.Singleton),
                RegistrationsFactory.TypeRegistration<IClientData, ClientData>(SimpleInjector.Lifestyle.Singleton),
                RegistrationsFactory.TypeRegistration<IClientProvider, ClientProvider>(SimpleInjector.Lifestyle.Singleton),
                RegistrationsFactory.TypeRegistration<IOAuthClientProvider, OAuthClientProvider>(SimpleInjector.Lifestyle.Singleton),
                RegistrationsFactory.TypeRegistration<IOAuth, OAuth>(SimpleInjector.Lifestyle.Singleton),
                RegistrationsFactory.TypeRegistration<IParameterHelper, ParameterHelper>(SimpleInjector.Lifestyle.Singleton),
                RegistrationsFactory.TypeRegistration<IExecutionHelper, ExecutionHelper>(SimpleInjector.Lifestyle.Singleton),
                RegistrationsFactory.TypeRegistration<INdThreadUrlFormatHelper, NdThreadUrlFormatHelper>(SimpleInjector.Lifestyle.Singleton),
                RegistrationsFactory.InstanceCreatorRegistration<IEnumerable<IWebResponseHandler>>(
                    () => new List<IWebResponseHandler>(),
                    SimpleInjector.Lifestyle.Singleton)
            };

            // The keys are contract interfaces and the values are their implementations. Several
            // short names, such as IDocument, ISearch, IUser and ICabinet, exist in the V1, V2 and
            // NdThread namespaces, so those pairs are fully qualified. A repeated key would make
            // this initializer throw when the method runs.
            var controllersToBind = new Dictionary<Type, Type>
            {
                { typeof(ZentaNor.Rest.Contracts.Controllers.V1.ICabinet), typeof(ZentaNor.Rest.V1.Controllers.Cabinet) },
                { typeof(ICustomAttributeValues), typeof(CustomAttributeValues) },
                { typeof(ZentaNor.Rest.Contracts.Controllers.V1.IDocument), typeof(ZentaNor.Rest.V1.Controllers.Document) },
                { typeof(ZentaNor.Rest.Contracts.Controllers.V2.IDocument), typeof(ZentaNor.Rest.V2.Controllers.Document) },
                { typeof(ZentaNor.Rest.Contracts.Controllers.V1.IFilter), typeof(Filter) },
                { typeof(ZentaNor.Rest.Contracts.Controllers.V1.IFolder), typeof(Folder) },
                { typeof(ZentaNor.Rest.Contracts.Controllers.V1.IGroup), typeof(Group) },
                { typeof(IRepository), typeof(Repository) },
                { typeof(ISavedSearch), typeof(SavedSearch) },
                { typeof(ZentaNor.Rest.Contracts.Controllers.V1.ISearch), typeof(ZentaNor.Rest.V1.Controllers.Search) },
                { typeof(ZentaNor.Rest.Contracts.Controllers.V2.ISearch), typeof(ZentaNor.Rest.V2.Controllers.Search) },
                { typeof(ISync), typeof(Sync) },
                { typeof(ZentaNor.Rest.Contracts.Controllers.V1.IUser), typeof(ZentaNor.Rest.V1.Controllers.User) },
                { typeof(ZentaNor.Rest.Contracts.Controllers.V2.IUser), typeof(ZentaNor.Rest.V2.Controllers.User) },
                { typeof(IWorkspace), typeof(Workspace) },
                { typeof(ZentaNor.Rest.Contracts.Controllers.V2.IContainer), typeof(ZentaNor.Rest.V2.Controllers.Container) },
                { typeof(ZentaNor.Rest.Contracts.Controllers.V2.IService), typeof(ZentaNor.Rest.V2.Controllers.Service) },
                { typeof(ZentaNor.Rest.Contracts.Controllers.NdThread.IDocument), typeof(ZentaNor.Rest.NdThread.Controllers.Document) },
                { typeof(ZentaNor.Rest.Contracts.Controllers.V2.ICommand), typeof(ZentaNor.Rest.V2.Controllers.Command) },
                { typeof(ZentaNor.Rest.Contracts.Controllers.V2.ICabinet), typeof(ZentaNor.Rest.V2.Controllers.Cabinet) },
                { typeof(ZentaNor.Rest.Contracts.Controllers.V2.IDataProtection), typeof(ZentaNor.Rest.V2.Controllers.DataProtection) },
                { typeof(ZentaNor.Rest.Contracts.Controllers.V2.IHomePage), typeof(ZentaNor.Rest.V2.Controllers.HomePage) },
                { typeof(ZentaNor.Rest.Contracts.Controllers.V2.IAdmin), typeof(ZentaNor.Rest.V2.Controllers.Admin) }
            };

            // The controller registrations are built directly rather than through
            // RegistrationsFactory, so the singleton lifestyle has to be set explicitly on each
            // one. They are appended after the service registrations.
            registrations.AddRange(controllersToBind.Select(controllerType => new TypeRegistration(controllerType.Key, controllerType.Value)
            {
                Lifestyle = SimpleInjector.Lifestyle.Singleton
            }));

            return registrations;
        }
    }
}
