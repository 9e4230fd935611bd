/*
 * Registers the data-access service adapters in a Unity container so that each resolved interface
 * comes back wrapped in a transparent proxy running policy injection, then defines two policies
 * whose call handlers run around calls on those interfaces. Initialize first adds the Interception
 * extension, then registers nine interface-to-class mappings, six of them to DataBaseAdapter, then
 * builds one type matching rule and attaches it to both policies. The two policies differ only in
 * handler type and Order; both get the same retry count and wait delay from Constants.
 */
using ZentaNor.LorsaZa.AddIn.Dal.ServiceAdapters;
using ZentaNor.LorsaZa.Common.Infrastructure.Handlers;
using ZentaNor.LorsaZa.Common.Interfaces;
using Unity;
using Unity.Interception.ContainerIntegration;
using Unity.Interception.Interceptors.InstanceInterceptors.TransparentProxyInterception;
using Unity.Interception.PolicyInjection;
using Unity.Interception.PolicyInjection.MatchingRules;
using Unity.Lifetime;
using Unity.Extension;
using Unity.Injection;

namespace ZentaNor.LorsaZa.AddIn.Dal;

public class DalModule : UnityContainerExtension
{
    /// <summary>
    /// Unity calls this when the extension is added to a container, and the order inside matters
    /// because Configure&lt;Interception&gt; below only finds the extension that the first
    /// statement adds.
    /// </summary>
    protected override void Initialize()
    {
        // Each registration passes its own new ContainerControlledLifetimeManager, so each
        // interface resolves to one instance kept for the container's life. The
        // TransparentProxyInterceptor together with PolicyInjectionBehavior makes the container
        // hand out a proxy for that interface, and the proxy runs the matching policies defined
        // below around each call.
        Container.AddNewExtension<Interception>()
                 .RegisterType<ILorsaZaServiceAdapter, LorsaZaServiceAdapter>(new ContainerControlledLifetimeManager(),
                                                                               new InterceptionBehavior<PolicyInjectionBehavior>(),
                                                                               new Interceptor<TransparentProxyInterceptor>())
                 .RegisterType<INdPlatformApiProvider, NdPlatformApiProvider>(new ContainerControlledLifetimeManager(),
                                                                              new InterceptionBehavior<PolicyInjectionBehavior>(),
                                                                              new Interceptor<TransparentProxyInterceptor>())
                 .RegisterType<IFilingDataCollectionProvider, DataBaseAdapter>(new ContainerControlledLifetimeManager(),
                                                                              new InterceptionBehavior<PolicyInjectionBehavior>(),
                                                                              new Interceptor<TransparentProxyInterceptor>())
                 .RegisterType<IFilingDataHistoryCollectionProvider, DataBaseAdapter>(new ContainerControlledLifetimeManager(),
                                                                              new InterceptionBehavior<PolicyInjectionBehavior>(),
                                                                              new Interceptor<TransparentProxyInterceptor>())
                 .RegisterType<IDefaultCabinetProvider, DataBaseAdapter>(new ContainerControlledLifetimeManager(),
                                                             new InterceptionBehavior<PolicyInjectionBehavior>(),
                                                             new Interceptor<TransparentProxyInterceptor>())
                  .RegisterType<IUpdateApiProvider, UpdateServiceAdapter>(new ContainerControlledLifetimeManager(),
                                                             new InterceptionBehavior<PolicyInjectionBehavior>(),
                                                             new Interceptor<TransparentProxyInterceptor>())
                  .RegisterType<IEmailExtractCollectionProvider, DataBaseAdapter>(new ContainerControlledLifetimeManager(),
                                                             new InterceptionBehavior<PolicyInjectionBehavior>(),
                                                             new Interceptor<TransparentProxyInterceptor>())
                  .RegisterType<IOutlookItemsStateCollectionProvider, DataBaseAdapter>(new ContainerControlledLifetimeManager(),
                                                             new InterceptionBehavior<PolicyInjectionBehavior>(),
                                                             new Interceptor<TransparentProxyInterceptor>())
                  .RegisterType<IFilingExclusionSendingItemCollectionProvider, DataBaseAdapter>(new ContainerControlledLifetimeManager(),
                                                             new InterceptionBehavior<PolicyInjectionBehavior>(),
                                                             new Interceptor<TransparentProxyInterceptor>());

        // Matches calls by the full name of the interface type, so this one rule covers all eight
        // listed interfaces; a new adapter interface gets the restart handlers only once its name
        // is added here.
        var ndserviceTypeRule = new TypeMatchingRule(new[]
        {                                                                    
            new MatchingInfo(typeof(ILorsaZaServiceAdapter).FullName),
            new MatchingInfo(typeof(INdPlatformApiProvider).FullName),
            new MatchingInfo(typeof(IFilingDataCollectionProvider).FullName),
            new MatchingInfo(typeof(IFilingDataHistoryCollectionProvider).FullName),
            new MatchingInfo(typeof(IDefaultCabinetProvider).FullName),
            new MatchingInfo(typeof(IUpdateApiProvider).FullName),
            new MatchingInfo(typeof(IEmailExtractCollectionProvider).FullName),
            new MatchingInfo(typeof(IFilingExclusionSendingItemCollectionProvider).FullName)
        });

        // Returns the Interception extension added at the top of Initialize; called before
        // AddNewExtension<Interception>, it would find nothing to configure.
        var interceptionSection = Container.Configure<Interception>();

        // Order 1 puts RestartLorsaZaApplicationHandler ahead of the order-2 handler in each
        // intercepted call's pipeline, so it wraps RestartEchoingClientHandler. The three
        // InjectionProperty values are set by property name on the single handler instance, here
        // RetryCount 12 and WaitForServiceRunDelay 5, so renaming a property on the handler
        // without changing Constants breaks resolution.
        interceptionSection.AddPolicy(Constants.LORSAZA_RESTART_POLICY_NAME)
                                           .AddMatchingRule(ndserviceTypeRule)
                                           .AddCallHandler<RestartLorsaZaApplicationHandler>(
                                                                                new ContainerControlledLifetimeManager(),
                                                                                new InjectionProperty(Constants.INJECTION_PROPERTY_ORDER_NAME, 1),
                                                                                new InjectionProperty(Constants.INJECTION_PROPERTY_RETRY_COUNT_NAME, Constants.SERVICE_RETRY_COUNT),
                                                                                new InjectionProperty(Constants.INJECTION_PROPERTY_WAIT_FOR_SERVICE_RUN_DELAY_NAME, Constants.WAIT_FOR_SERVICE_RUN_DELAY));
        // Uses the same rule object as the first policy, so both handlers run on exactly the same
        // calls; only the handler type and its Order of 2 differ.
        interceptionSection.AddPolicy(Constants.RENVIDEX_RESTART_POLICY_NAME)
                                           .AddMatchingRule(ndserviceTypeRule)                                      
                                           .AddCallHandler<RestartEchoingClientHandler>(
                                                                                new ContainerControlledLifetimeManager(),
                                                                                new InjectionProperty(Constants.INJECTION_PROPERTY_ORDER_NAME, 2),
                                                                                new InjectionProperty(Constants.INJECTION_PROPERTY_RETRY_COUNT_NAME, Constants.SERVICE_RETRY_COUNT),
                                                                                new InjectionProperty(Constants.INJECTION_PROPERTY_WAIT_FOR_SERVICE_RUN_DELAY_NAME, Constants.WAIT_FOR_SERVICE_RUN_DELAY));
    }
}
