/*
 * Registers the decorators, a logger, the cache manager, the cache data factory and the two cache
 * decorators, all as singletons. It also registers two separate argument conversion chains. The
 * trace chain is built by a delegate that creates its four handlers directly and resolves
 * IExceptionLogger from the container when the singleton is first made. The cache key chain is
 * made of three conditional registrations of the same handler interface. Each one matches only a
 * consumer parameter named "cache" plus that handler's type name, so a single constructor can
 * receive three different handlers, told apart by parameter name.
 */
using System.Collections.Generic;
using ZentaNor.Client.Common.Contracts.Interfaces;
using ZentaNor.Decorators;
using ZentaNor.Decorators.Caching;
using ZentaNor.Decorators.Caching.Decorators;
using ZentaNor.Decorators.Contract;
using ZentaNor.Decorators.MethodArgumentTransformation;
using ZentaNor.IoC.Interfaces;
using ZentaNor.IoC.SimpleInjector;

namespace ZentaNor.Client.IoCModules
{
    using SimpleInjector = global::SimpleInjector;

    /// <summary>
    /// Each entry is built through the registration factory inherited from
    /// BaseSimpleInjectorModule, so this module only describes registrations; the base and the
    /// factory apply them.
    /// </summary>
    public class DecoratorsModule : BaseSimpleInjectorModule
    {
        /// <summary>
        /// The factory is passed straight to the base, which exposes it as RegistrationsFactory for
        /// GetRegistrations.
        /// </summary>
        public DecoratorsModule(ISimpleInjectorRegistrationFactory registrationsFactory)
            : base(registrationsFactory)
        {
        }

        /// <summary>
        /// Every call builds a fresh list of registrations. For the cache key links, a parameter
        /// named cacheComplexMethodArgumentConversionChainHandler, in any letter case, gets
        /// ComplexMethodArgumentConversionChainHandler. A direct resolve of
        /// IMethodArgumentConversionChainHandler has no Consumer, so the name is null,
        /// string.Equals returns false and none of the three links match.
        /// </summary>
        public override ICollection<IRegistration> GetRegistrations() => new List<IRegistration>
        {
            RegistrationsFactory.TypeRegistration<IClearRecentLocationsOnServerErrorDecorator, ClearRecentLocationsOnServerErrorDecorator>(SimpleInjector.Lifestyle.Singleton),
            RegistrationsFactory.TypeRegistration<IExtensibilityJournalDecorator, ExtensibilityJournalDecorator>(SimpleInjector.Lifestyle.Singleton),
            RegistrationsFactory.TypeRegistration<IExtensibilityOperationConnectionIssueDecorator, ExtensibilityOperationConnectionIssueDecorator>(SimpleInjector.Lifestyle.Singleton),
            RegistrationsFactory.TypeRegistration<IExtensibilityOperationUnauthenticatedDecorator, ExtensibilityOperationUnauthenticatedDecorator>(SimpleInjector.Lifestyle.Singleton),
            RegistrationsFactory.TypeRegistration<IExtensibilityTraceLogCallDecorator, ExtensibilityTraceLogCallDecorator>(SimpleInjector.Lifestyle.Singleton),
            RegistrationsFactory.TypeRegistration<IOperationConnectionIssueDecorator, OperationConnectionIssueDecorator>(SimpleInjector.Lifestyle.Singleton),
            RegistrationsFactory.TypeRegistration<IOperationErrorDecorator, OperationErrorDecorator>(SimpleInjector.Lifestyle.Singleton),
            RegistrationsFactory.TypeRegistration<IOperationRetryDecorator, OperationRetryDecorator>(SimpleInjector.Lifestyle.Singleton),
            RegistrationsFactory.TypeRegistration<IOperationUnauthenticatedDecorator, OperationUnauthenticatedDecorator>(SimpleInjector.Lifestyle.Singleton),
            RegistrationsFactory.TypeRegistration<IRefreshTokenDecorator, RefreshTokenDecorator>(SimpleInjector.Lifestyle.Singleton),
            RegistrationsFactory.TypeRegistration<IRestartHostDecorator, RestartHostDecorator>(SimpleInjector.Lifestyle.Singleton),
            RegistrationsFactory.TypeRegistration<ITraceLogCallDecorator, TraceLogCallDecorator>(SimpleInjector.Lifestyle.Singleton),
            RegistrationsFactory.TypeRegistration<INdLogger, NdLogger>(SimpleInjector.Lifestyle.Singleton),
            // The trace decorators' argument converter, with a conversion chain of its own (the cache key chain below is CacheDataFactory's).
            RegistrationsFactory.CustomRegistration(container => container.RegisterSingleton<ITraceMethodArgumentConverter>(() => new TraceMethodArgumentConverter(
                new SimpleMethodArgumentConversionChainHandler(), new CollectionMethodArgumentConversionChainHandler(),
                new DataBaseEntityMethodArgumentConversionChainHandler(), new ComplexMethodArgumentConversionChainHandler(), container.GetInstance<IExceptionLogger>()))),
            RegistrationsFactory.TypeRegistration<ILogAnalyticsInfoDecorator, LogAnalyticsInfoDecorator>(SimpleInjector.Lifestyle.Singleton),
            RegistrationsFactory.TypeRegistration<ICacheManager, CacheManager>(SimpleInjector.Lifestyle.Singleton),
            RegistrationsFactory.TypeRegistration<ICacheDataFactory, CacheDataFactory>(SimpleInjector.Lifestyle.Singleton),
            RegistrationsFactory.TypeRegistration<IContentCacheDecorator, ContentCacheDecorator>(SimpleInjector.Lifestyle.Singleton),
            RegistrationsFactory.TypeRegistration<ISettingsCacheDecorator, SettingsCacheDecorator>(SimpleInjector.Lifestyle.Singleton),
            CacheKeyChainLink<SimpleMethodArgumentConversionChainHandler>(),
            CacheKeyChainLink<CollectionMethodArgumentConversionChainHandler>(),
            CacheKeyChainLink<ComplexMethodArgumentConversionChainHandler>(),
        };

        // A link of the argument conversion chain that CacheDataFactory makes the cache keys with (its parameter cache<Handler>).
        private IRegistration CacheKeyChainLink<THandler>() where THandler : class, IMethodArgumentConversionChainHandler =>
            RegistrationsFactory.ConditionalRegistration<IMethodArgumentConversionChainHandler, THandler>(
                context => string.Equals(context.Consumer?.Target.Name, "cache" + typeof(THandler).Name, System.StringComparison.OrdinalIgnoreCase),
                SimpleInjector.Lifestyle.Singleton);
    }
}
