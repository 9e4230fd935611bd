// Stand-in for Unity 4's interceptors and Intercept (Microsoft.Practices.Unity.InterceptionExtension): a proxy of an interface,
// made with Castle DynamicProxy, that sends each call through the behaviours before it reaches the target.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.ExceptionServices;
using Castle.DynamicProxy;

namespace Microsoft.Practices.Unity.InterceptionExtension
{
    /// <summary>Intercepts the calls of an interface with a proxy that implements it.</summary>
    public class InterfaceInterceptor
    {
        /// <summary>
        /// Unity makes interface proxies from classes it generates itself, whereas this stub has
        /// Castle DynamicProxy make them; sharing one ProxyGenerator lets Castle reuse a proxy type
        /// it has already built for the same interfaces.
        /// </summary>
        private static readonly ProxyGenerator generator = new ProxyGenerator();

        internal object CreateProxy(Type interfaceType, object target, IEnumerable<IInterceptionBehavior> behaviors)
        {
            var behaviorList = behaviors.ToList();
            var additionalInterfaces = behaviorList.SelectMany(behavior => behavior.GetRequiredInterfaces())
                                                   .Where(type => type != interfaceType)
                                                   .Distinct()
                                                   .ToArray();
            return generator.CreateInterfaceProxyWithTargetInterface(interfaceType, additionalInterfaces, target, new BehaviorsInterceptor(behaviorList));
        }

        private class BehaviorsInterceptor : IInterceptor
        {
            private readonly InterceptionBehaviorPipeline pipeline;

            public BehaviorsInterceptor(IEnumerable<IInterceptionBehavior> behaviors)
            {
                pipeline = new InterceptionBehaviorPipeline(behaviors);
            }

            public void Intercept(IInvocation invocation)
            {
                var input = new MethodInvocation(invocation.InvocationTarget, invocation.GetConcreteMethod(), invocation.Arguments);
                var result = pipeline.Invoke(input, (call, getNext) => ((MethodInvocation)call).InvokeTarget());

                if (result.Exception != null)
                {
                    ExceptionDispatchInfo.Capture(result.Exception).Throw();
                }

                var values = input.ArgumentValues;
                for (var i = 0; i < values.Length; i++)
                {
                    invocation.SetArgumentValue(i, values[i]);
                }

                invocation.ReturnValue = result.ReturnValue;
            }
        }
    }

    public static class Intercept
    {
        public static T ThroughProxy<T>(T target, InterfaceInterceptor interceptor, IEnumerable<IInterceptionBehavior> interceptionBehaviors)
            where T : class =>
            (T)interceptor.CreateProxy(typeof(T), target, interceptionBehaviors);
    }

    /// <summary>Registration member: the registered interface is handed out through a proxy made by <typeparamref name="TInterceptor"/>.</summary>
    public class Interceptor<TInterceptor> : InjectionMember
        where TInterceptor : InterfaceInterceptor, new()
    {
        protected override bool WrapsBuiltObject => true;

        protected override object WrapBuilt(IUnityContainer container, Type registeredType, object built, InjectionMember[] registrationMembers)
        {
            var behaviors = registrationMembers.OfType<InterceptionBehaviorBase>()
                                               .Select(member => member.GetBehavior(container))
                                               .ToList();
            return new TInterceptor().CreateProxy(registeredType, built, behaviors);
        }
    }

    public abstract class InterceptionBehaviorBase : InjectionMember
    {
        internal abstract IInterceptionBehavior GetBehavior(IUnityContainer container);
    }

    /// <summary>Registration member: adds a behaviour, resolved from the container, to the proxy of the registration.</summary>
    public class InterceptionBehavior<TBehavior> : InterceptionBehaviorBase
        where TBehavior : IInterceptionBehavior
    {
        internal override IInterceptionBehavior GetBehavior(IUnityContainer container) => container.Resolve<TBehavior>();
    }
}
