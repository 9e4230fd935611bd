// Stand-in for Unity.Interception 5's container integration (Unity.Interception.ContainerIntegration): the Interception
// extension and the registration members Interceptor<T> and InterceptionBehavior<T>. The members mark their registration;
// a build strategy of the extension hands out, for an object built for a marked registration, a proxy of the registered
// interface that sends each call through the registration's behaviours before it reaches the object.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.ExceptionServices;
using Castle.DynamicProxy;
using Unity.Builder;
using Unity.Extension;
using Unity.Injection;
using Unity.Interception.InterceptionBehaviors;
using Unity.Interception.PolicyInjection.Pipeline;
using Unity.Lifetime;
using Unity.Policy;
using Unity.Resolution;
using Unity.Strategies;

namespace Unity.Interception.ContainerIntegration
{
    public class Interception : UnityContainerExtension
    {
        private readonly List<PolicyDefinition> policies = new List<PolicyDefinition>();

        internal IEnumerable<PolicyDefinition> Policies => policies;

        /// <summary>
        /// No attribute-driven policy is registered in this stub, unlike Unity.Interception, whose
        /// extension registers one here, so handler attributes on members add no handlers and only
        /// policies from AddPolicy apply.
        /// </summary>
        protected override void Initialize()
        {
            Container.RegisterInstance(this, new ExternallyControlledLifetimeManager());
            Context.Strategies.Add(new InterceptionStrategy(), UnityBuildStage.PostInitialization);
        }

        public PolicyDefinition AddPolicy(string policyName)
        {
            var policy = new PolicyDefinition(policyName, Container);
            policies.Add(policy);
            return policy;
        }
    }

    /// <summary>What the members put on a registration: the interceptor and the behaviours of its proxy.</summary>
    internal class InterceptionPolicy
    {
        public IInstanceInterceptor Interceptor { get; set; }

        public List<Type> BehaviorTypes { get; } = new List<Type>();

        public static InterceptionPolicy Of<TPolicySet>(ref TPolicySet policies)
            where TPolicySet : IPolicySet
        {
            var policy = (InterceptionPolicy)policies.Get(typeof(InterceptionPolicy));
            if (policy == null)
            {
                policy = new InterceptionPolicy();
                policies.Set(typeof(InterceptionPolicy), policy);
            }

            return policy;
        }
    }

    public class Interceptor<TInterceptor> : InjectionMember
        where TInterceptor : IInstanceInterceptor, new()
    {
        public override void AddPolicies<TContext, TPolicySet>(Type registeredType, Type mappedToType, string name, ref TPolicySet policies) =>
            InterceptionPolicy.Of(ref policies).Interceptor = new TInterceptor();
    }

    public class InterceptionBehavior<TBehavior> : InjectionMember
        where TBehavior : IInterceptionBehavior
    {
        public override void AddPolicies<TContext, TPolicySet>(Type registeredType, Type mappedToType, string name, ref TPolicySet policies) =>
            InterceptionPolicy.Of(ref policies).BehaviorTypes.Add(typeof(TBehavior));
    }

    internal class InterceptionStrategy : BuilderStrategy
    {
        public override void PostBuildUp(ref BuilderContext context)
        {
            var policy = (InterceptionPolicy)context.Registration?.Get(typeof(InterceptionPolicy));
            // A proxy is made whenever an interceptor is set, even when no behaviour is registered
            // or will execute, unlike Unity.Interception, which leaves the object unproxied when
            // no behaviour is in effect.
            if (policy?.Interceptor == null || context.Existing == null || !context.RegistrationType.IsInstanceOfType(context.Existing) ||
                context.Existing is IProxyTargetAccessor)
            {
                return;
            }

            var container = context.Container;
            var behaviors = policy.BehaviorTypes.Select(type => (IInterceptionBehavior)container.Resolve(type, null)).ToList();
            context.Existing = policy.Interceptor.CreateProxy(context.RegistrationType, context.Existing, behaviors);
        }
    }

    /// <summary>Makes the proxy of an interface for an object.</summary>
    public interface IInstanceInterceptor
    {
        object CreateProxy(Type interfaceType, object target, IEnumerable<IInterceptionBehavior> behaviors);
    }

    /// <summary>A proxy of an interface, made with Castle DynamicProxy, whose calls go through the behaviours in turn.</summary>
    public abstract class InterfaceProxyInterceptor : IInstanceInterceptor
    {
        private static readonly ProxyGenerator generator = new ProxyGenerator();

        public object CreateProxy(Type interfaceType, object target, IEnumerable<IInterceptionBehavior> behaviors)
        {
            var behaviorList = behaviors.Where(behavior => behavior.WillExecute).ToList();
            var additionalInterfaces = behaviorList.SelectMany(behavior => behavior.GetRequiredInterfaces())
                                                   .Where(type => type != interfaceType)
                                                   .Distinct()
                                                   .ToArray();
            return generator.CreateInterfaceProxyWithTargetInterface(interfaceType, additionalInterfaces, target, new BehaviorsInterceptor(behaviorList));
        }

        private class BehaviorsInterceptor : IInterceptor
        {
            private readonly List<IInterceptionBehavior> behaviors;

            public BehaviorsInterceptor(List<IInterceptionBehavior> behaviors)
            {
                this.behaviors = behaviors;
            }

            public void Intercept(IInvocation invocation)
            {
                var input = new MethodInvocation(invocation.InvocationTarget, invocation.GetConcreteMethod(), invocation.Arguments);
                var result = Step(0)(input, null);
                if (result.Exception != null)
                {
                    ExceptionDispatchInfo.Capture(result.Exception).Throw();
                }

                invocation.ReturnValue = result.ReturnValue;
            }

            private InvokeInterceptionBehaviorDelegate Step(int index) =>
                index == behaviors.Count
                    ? (InvokeInterceptionBehaviorDelegate)((input, _) => ((MethodInvocation)input).InvokeTarget())
                    : (input, _) => behaviors[index].Invoke(input, () => Step(index + 1));
        }
    }

    public class PolicyDefinition
    {
        private readonly string policyName;

        private readonly IUnityContainer container;

        private readonly List<PolicyInjection.Policies.IMatchingRule> matchingRules = new List<PolicyInjection.Policies.IMatchingRule>();

        private readonly List<string> callHandlerNames = new List<string>();

        internal PolicyDefinition(string policyName, IUnityContainer container)
        {
            this.policyName = policyName;
            this.container = container;
        }

        public PolicyDefinition AddMatchingRule(PolicyInjection.Policies.IMatchingRule matchingRule)
        {
            matchingRules.Add(matchingRule);
            return this;
        }

        public PolicyDefinition AddCallHandler<TCallHandler>(ITypeLifetimeManager lifetimeManager, params InjectionMember[] injectionMembers)
            where TCallHandler : ICallHandler
        {
            // The name comes from the policy name and handler type, so adding one handler type
            // twice to a policy registers both under one name and the later registration serves
            // both entries, unlike Unity.Interception, which gives each call handler a new unique
            // name.
            var name = $"{policyName}:{typeof(TCallHandler).AssemblyQualifiedName}";
            container.RegisterType(typeof(ICallHandler), typeof(TCallHandler), name, lifetimeManager, injectionMembers);
            callHandlerNames.Add(name);
            return this;
        }

        /// <summary>
        /// A policy with no rules matches every method here, since All on an empty list is true,
        /// unlike Unity.Interception, whose empty rule set matches none.
        /// </summary>
        internal bool Matches(System.Reflection.MethodBase member) => matchingRules.All(rule => rule.Matches(member));

        internal IEnumerable<ICallHandler> GetHandlers() => callHandlerNames.Select(name => (ICallHandler)container.Resolve(typeof(ICallHandler), name));
    }
}
