/*
 * Wires the sync client's REST stack into a Unity container. When the container initialises this
 * extension, it enables interception and registers facades, helpers, OAuth pieces, converters and
 * a method-result cache, most of them as container-wide singletons. It then maps the controller
 * interfaces of the V1, V2 and NdThread APIs to their implementations, with interface interception
 * switched on. Three interception policies attach call handlers: result handling and token refresh
 * wrap the sync client and the document uploader service, and a retry handler wraps the
 * controllers. The host settings and host list passed to the constructor are the only outside
 * state, and they feed the registrations made in Initialize.
 */
using JetBrains.Annotations;
using Microsoft.Practices.Unity;
using Microsoft.Practices.Unity.InterceptionExtension;
using ZentaNor.Client.BusinessLogic.Converters;
using ZentaNor.Client.BusinessLogic.Rest;
using ZentaNor.Client.Common.Contracts.Interfaces;
using ZentaNor.Client.Common.Contracts.Interfaces.Converters;
using ZentaNor.Client.Common.Contracts.Models;
using ZentaNor.Client.Common.Infrastructure;
using ZentaNor.Contexts;
using ZentaNor.Contexts.Interfaces;
using ZentaNor.DocumentUploader.Contracts.Interfaces;
using ZentaNor.DocumentUploader.Helpers;
using ZentaNor.DocumentUploader.Interfaces;
using ZentaNor.Rest;
using ZentaNor.Rest.Contracts.Controllers;
using ZentaNor.Rest.Contracts.Controllers.NdThread;
using ZentaNor.Rest.Contracts.Controllers.V1;
using ZentaNor.Rest.Contracts.Controllers.V2;
using ZentaNor.Rest.Contracts.Models;
using ZentaNor.Rest.Contracts.Models.V1;
using ZentaNor.Rest.Contracts.Models.V2;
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
using ZentaNor.SyncClient.Common.DocumentUploader;
using ZentaNor.SyncClient.Common.Helpers;
using ZentaNor.SyncClient.Common.Infrastructure.AbstractEntity;
using ZentaNor.SyncClient.Common.Infrastructure.ConcreteEntity;
using System.Collections.Generic;
using System.Linq;
using Service = ZentaNor.Rest.V2.Controllers.Service;
using MethodResultCache = ZentaNor.SyncClient.Common.Helpers.MethodResultCache;
using RefreshTokenHandler = ZentaNor.SyncClient.Common.Infrastructure.ConcreteEntity.RefreshTokenHandler;
using OperationRetryHandler = ZentaNor.SyncClient.Common.Infrastructure.ConcreteEntity.OperationRetryHandler;

namespace ZentaNor.SyncClient.Common.Infrastructure
{
    /// <inheritdoc />
	/// <summary>
	/// Module for Unity container
	/// </summary>
	[UsedImplicitly]
    public class DradaZoModule : UnityContainerExtension
    {
        /// <summary>
        /// Passed to the MethodResultCache constructor at registration, so the single cache
        /// instance the container hands out is built with this name.
        /// </summary>
        private const string RestApiCacheName = "RestApiCache";

        /// <summary>
        /// Registered as an instance in Initialize, so every resolve of its type returns this same
        /// object.
        /// </summary>
        private readonly IHostSettings hostSettings;

        /// <summary>
        /// Injected into the HostSettings property of each HostSettingsProvider the container
        /// builds. That registration has no lifetime manager, so each resolve makes a new provider,
        /// and all of them share this one collection.
        /// </summary>
        private readonly HostInfoCollection hosts;

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="hostSettings">Host settings</param>
        /// <param name="hosts">Collection of available hosts</param>
        public DradaZoModule(IHostSettings hostSettings, HostInfoCollection hosts)
        {
            // Both values are only stored here; nothing is registered until Unity calls Initialize
            // when the extension is added to a container.
            this.hostSettings = hostSettings;
            this.hosts = hosts;
        }

        /// <inheritdoc />
        /// <summary>
        /// Called when the Extension is initialized
        /// </summary>
        protected override void Initialize()
        {
            // Interception is added first because several registrations in this chain and below
            // ask for interface interception, which works only with that extension present.
            // ContainerControlledLifetimeManager makes a type a singleton for this container;
            // types registered without it, such as CustomAuthUtilities, OAuthClientProvider and
            // UploadProgressTracker, get a new instance per resolve. NdSyncClient and
            // DocumentUploaderRestApiService get interface interception here so the policies at
            // the end can wrap their calls. IService, IHomePage and IAdmin are registered again in
            // the loop below, and that later registration, with interception, replaces these ones.
            Container
                .AddNewExtension<Interception>()
                .RegisterType<INdSyncClient, NdSyncClient>(
                    new ContainerControlledLifetimeManager(),
                    new InterceptionBehavior<PolicyInjectionBehavior>(),
                    new Interceptor<InterfaceInterceptor>())
                .RegisterType<ICustomOAuthUtilities, CustomAuthUtilities>()
                .RegisterInstance(hostSettings)
                .RegisterType<IHostSettingsProvider, HostSettingsProvider>(new InjectionProperty("HostSettings", hosts))
                .RegisterType<IV1Facade, V1Facade>(new ContainerControlledLifetimeManager())
                .RegisterType<IV2Facade, V2Facade>(new ContainerControlledLifetimeManager())
                .RegisterType<INdThreadFacade, NdThreadFacade>(new ContainerControlledLifetimeManager())
                .RegisterType<IRestApiFacade, RestApiFacade>(new ContainerControlledLifetimeManager())
                .RegisterType<IRequestBuilderFactory, RequestBuilderFactory>(new ContainerControlledLifetimeManager())
                .RegisterType<IContentFormattersFactory, ContentFormattersFactory>(new ContainerControlledLifetimeManager())
                .RegisterType<ParameterHelper>(new ContainerControlledLifetimeManager())
                .RegisterType<ExecutionHelper>(new ContainerControlledLifetimeManager())
                .RegisterType<IClientData, ClientData>(new ContainerControlledLifetimeManager())
                .RegisterType<IClientProvider, ClientProvider>(new ContainerControlledLifetimeManager())
                .RegisterType<IOAuthClientProvider, OAuthClientProvider>()
                .RegisterType<IOAuth, OAuth>(new ContainerControlledLifetimeManager())
                .RegisterType<IParameterHelper, ParameterHelper>(new ContainerControlledLifetimeManager())
                .RegisterType<IExecutionHelper, ExecutionHelper>(new ContainerControlledLifetimeManager())
                .RegisterType<INdThreadUrlFormatHelper, NdThreadUrlFormatHelper>(new ContainerControlledLifetimeManager())
                .RegisterType<IProgressTracker, UploadProgressTracker>()
                .RegisterType<IResourceContainer, ResourceContainer>(new ContainerControlledLifetimeManager())
                .RegisterType<IOAuthLocker, OAuthLocker>(new ContainerControlledLifetimeManager())
                .RegisterType<IContextManager<IRestApiContext>, ContextManager<IRestApiContext>>(
                    new ContainerControlledLifetimeManager()
                )
                .RegisterType<IService, Rest.V2.Controllers.Service>(new ContainerControlledLifetimeManager())
                .RegisterType<IHomePage, HomePage>(new ContainerControlledLifetimeManager())
                .RegisterType<IAdmin, Admin>(new ContainerControlledLifetimeManager())
                .RegisterType<IRepositoryOptionsHelper, RepositoryOptionsHelper>(
                    new ContainerControlledLifetimeManager()
                )
                .RegisterType<ITaskFactoryHelper, TaskFactoryHelper>(
                    new ContainerControlledLifetimeManager()
                )
                .RegisterType<IDocumentUploaderRestApiService, DocumentUploaderRestApiService>(
                    new ContainerControlledLifetimeManager(),
                    new InterceptionBehavior<PolicyInjectionBehavior>(),
                    new Interceptor<InterfaceInterceptor>()
                )
                .RegisterType<IResponseConverter<NdDocumentStat, DocumentModel>, NdDocumentStatConverter>(
                    new ContainerControlledLifetimeManager()
                )
                .RegisterType<IResponseConverter<NdDocumentInformation, DocumentModel>, NdDocumentInformationConverter>(
                    new ContainerControlledLifetimeManager()
                )
                .RegisterType<IResponseConverter<NdDocumentPermission, Permission>, PermissionConverter>(
                    new ContainerControlledLifetimeManager()
                )
                .RegisterType<IMethodResultCache, MethodResultCache>(
                    new ContainerControlledLifetimeManager(),
                    new InjectionConstructor(RestApiCacheName));

            // Maps controller interfaces to their implementations. V1, V2 and NdThread declare
            // interfaces with the same short names (ICabinet, IUser, IDocument, ISearch), so those
            // are written fully qualified; because the keys are Type objects, each variant is a
            // separate entry. These keys also decide which interfaces the retry policy matches by
            // name.
            var typesInfos = new Dictionary<System.Type, System.Type>
            {
                {typeof(Rest.Contracts.Controllers.V1.ICabinet), typeof(Rest.V1.Controllers.Cabinet)},
                {typeof(ICustomAttributeValues), typeof(CustomAttributeValues)},
                {typeof(IFilter), typeof(Filter)},
                {typeof(IFolder), typeof(Folder)},
                {typeof(IGroup), typeof(Group)},
                {typeof(IRepository), typeof(Repository)},
                {typeof(ISavedSearch), typeof(SavedSearch)},
                {typeof(ISync), typeof(Sync)},
                {typeof(IWorkspace), typeof(Workspace)},
                {typeof(IContainer), typeof(Rest.V2.Controllers.Container)},
                {typeof(IService), typeof(Rest.V2.Controllers.Service)},
                {typeof(IHomePage), typeof(Rest.V2.Controllers.HomePage)},
                {typeof(IAdmin), typeof(Rest.V2.Controllers.Admin)},
                {typeof(Rest.Contracts.Controllers.V1.IUser), typeof(Rest.V1.Controllers.User)},
                {typeof(Rest.Contracts.Controllers.V2.IUser), typeof(Rest.V2.Controllers.User)},
                {typeof(Rest.Contracts.Controllers.V1.IDocument), typeof(Rest.V1.Controllers.Document)},
                {typeof(Rest.Contracts.Controllers.V2.IDocument), typeof(Rest.V2.Controllers.Document)},
                {typeof(Rest.Contracts.Controllers.V1.ISearch), typeof(Rest.V1.Controllers.Search)},
                {typeof(Rest.Contracts.Controllers.V2.ISearch), typeof(Rest.V2.Controllers.Search)},
                {typeof(Rest.Contracts.Controllers.NdThread.IDocument), typeof(Rest.NdThread.Controllers.Document)},
                {typeof(ICommand), typeof(Rest.V2.Controllers.Command)},
				{typeof(Rest.Contracts.Controllers.V2.ICabinet), typeof(Rest.V2.Controllers.Cabinet)}
			};
			// Holds the two services given interception in the registration chain above. Their
			// interface types feed the type matching of the result-handling and token-refresh
			// policies.
			var specialTypesInfos = new Dictionary<System.Type, System.Type>
			{
				{typeof(INdSyncClient), typeof(NdSyncClient) },
				{ typeof(IDocumentUploaderRestApiService), typeof(DocumentUploaderRestApiService)}
			};

            // Each controller becomes a singleton that is resolved through an interface proxy,
            // with policy injection as the behavior, so the retry policy can intercept its
            // methods.
            foreach (var pair in typesInfos)
            {
                Container.RegisterType(
                    pair.Key,
                    pair.Value,
                    new ContainerControlledLifetimeManager(),
                    new InterceptionBehavior<PolicyInjectionBehavior>(),
                    new Interceptor<InterfaceInterceptor>());
            }
			
			// Configure returns the Interception extension added at the start of Initialize. The
			// AddPolicy calls on it define the rule-driven policies that PolicyInjectionBehavior
			// looks up on each intercepted call.
			var configurationContainer = Container.Configure<Interception>();

            // A policy applies to a method only when all of its matching rules hold. Here the
            // interface's full name must be one of the two special service interfaces, and
            // ReturnBaseTypeMatchingRule<OperationResult> must accept the method. The handler is a
            // singleton with Order 1, which puts it ahead of the Order 2 token handler in the same
            // call pipeline, so it wraps the token refresh step.
            configurationContainer
                .AddPolicy("OperationResultHandler")
                .AddMatchingRule(
                    new TypeMatchingRule(
                        specialTypesInfos.Keys
                            .Select(controllerInterface => new MatchingInfo(controllerInterface.FullName))))
                .AddMatchingRule<ReturnBaseTypeMatchingRule<OperationResult>>()
                .AddCallHandler<OperationResultHandler>(
                    new ContainerControlledLifetimeManager(),
                    new InjectionProperty("Order", 1));

            // Uses the same two matching rules as the policy above, so both handlers run on the
            // same methods of the sync client and the uploader service. With Order 2, the token
            // handler sits inside the result handler, closer to the real call.
            configurationContainer
                .AddPolicy("RefreshTokensHandler")
                .AddMatchingRule(
                    new TypeMatchingRule(
                        specialTypesInfos.Keys.Select(
                            controllerInterface => new MatchingInfo(controllerInterface.FullName))))
                .AddMatchingRule<ReturnBaseTypeMatchingRule<OperationResult>>()
                .AddCallHandler<RefreshTokenHandler>(
                    new ContainerControlledLifetimeManager(),
                    new InjectionProperty("Order", 2));

             // Targets the controller interfaces from typesInfos instead of the special services.
             // The two key sets do not overlap, so the retry handler and the two handlers above
             // never meet on the same method, and reusing Order 1 here does not compete with the
             // result handler.
             configurationContainer
                .AddPolicy("HttpClientRetryStrategy")
                .AddMatchingRule(
                    new TypeMatchingRule(
                        typesInfos.Keys.Select(
                            controllerInterface => new MatchingInfo(controllerInterface.FullName))))
                .AddMatchingRule<ReturnBaseTypeMatchingRule<OperationResult>>()
                .AddCallHandler<OperationRetryHandler>(
                    new ContainerControlledLifetimeManager(),
                    new InjectionProperty("Order", 1));
        }
    }
}
