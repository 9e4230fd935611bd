// Stand-in for Unity 4's policy injection (Microsoft.Practices.Unity.InterceptionExtension): the Interception extension
// holds named policies (matching rules and call handlers registered in the container); PolicyInjectionBehavior runs a call
// through the handlers of every policy whose rules all match the method, and of the HandlerAttributes put on it.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace Microsoft.Practices.Unity.InterceptionExtension
{
    public class Interception : UnityContainerExtension
    {
        private readonly List<PolicyDefinition> policies = new List<PolicyDefinition>();

        internal IEnumerable<PolicyDefinition> Policies => policies;

        /// <summary>
        /// Empty in this stub, unlike Unity's Interception extension, which adds its interception
        /// strategies to the build pipeline here; in this stub, objects are wrapped by the
        /// injection members that UnityContainer.RegisterType applies after building them.
        /// </summary>
        protected override void Initialize()
        {
        }

        public PolicyDefinition AddPolicy(string policyName)
        {
            var policy = new PolicyDefinition(policyName, Container);
            policies.Add(policy);
            return policy;
        }
    }

    public class PolicyDefinition
    {
        private readonly string policyName;

        private readonly IUnityContainer container;

        private readonly List<Func<IMatchingRule>> matchingRules = new List<Func<IMatchingRule>>();

        private readonly List<Func<ICallHandler>> callHandlers = new List<Func<ICallHandler>>();

        internal PolicyDefinition(string policyName, IUnityContainer container)
        {
            this.policyName = policyName;
            this.container = container;
        }

        public PolicyDefinition AddMatchingRule(IMatchingRule matchingRule)
        {
            matchingRules.Add(() => matchingRule);
            return this;
        }

        public PolicyDefinition AddMatchingRule<TMatchingRule>(params InjectionMember[] injectionMembers)
            where TMatchingRule : IMatchingRule
        {
            var name = Register(typeof(IMatchingRule), typeof(TMatchingRule), null, injectionMembers);
            matchingRules.Add(() => container.Resolve<IMatchingRule>(name));
            return this;
        }

        public PolicyDefinition AddCallHandler<TCallHandler>(LifetimeManager lifetimeManager, params InjectionMember[] injectionMembers)
            where TCallHandler : ICallHandler
        {
            var name = Register(typeof(ICallHandler), typeof(TCallHandler), lifetimeManager, injectionMembers);
            callHandlers.Add(() => container.Resolve<ICallHandler>(name));
            return this;
        }

        internal bool Matches(MethodBase member) => matchingRules.All(rule => rule().Matches(member));

        internal IEnumerable<ICallHandler> GetHandlers() => callHandlers.Select(handler => handler());

        private string Register(Type from, Type to, LifetimeManager lifetimeManager, InjectionMember[] injectionMembers)
        {
            var name = $"{policyName}:{to.AssemblyQualifiedName}";
            container.RegisterType(from, to, name, lifetimeManager, injectionMembers);
            return name;
        }
    }

    /// <summary>Matches the members of the types named (full or short names, optionally ignoring case).</summary>
    public class TypeMatchingRule : IMatchingRule
    {
        private readonly List<MatchingInfo> matches;

        public TypeMatchingRule(IEnumerable<MatchingInfo> matches)
        {
            this.matches = matches.ToList();
        }

        public bool Matches(MethodBase member) =>
            member.DeclaringType != null && matches.Any(match => match.Matches(member.DeclaringType));
    }

    public class MatchingInfo
    {
        public MatchingInfo(string nameToMatch)
            : this(nameToMatch, false)
        {
        }

        public MatchingInfo(string nameToMatch, bool ignoreCase)
        {
            Match = nameToMatch;
            IgnoreCase = ignoreCase;
        }

        public string Match { get; }

        public bool IgnoreCase { get; }

        internal bool Matches(Type type)
        {
            var comparison = IgnoreCase ? StringComparison.OrdinalIgnoreCase : StringComparison.Ordinal;
            return string.Equals(Match, type.FullName, comparison) || string.Equals(Match, type.Name, comparison);
        }
    }

    /// <summary>The behaviour that applies the policies of the container's Interception extension and the HandlerAttributes.</summary>
    public class PolicyInjectionBehavior : IInterceptionBehavior
    {
        private readonly IUnityContainer container;

        private readonly ConcurrentDictionary<MethodBase, HandlerPipeline> pipelines = new ConcurrentDictionary<MethodBase, HandlerPipeline>();

        public PolicyInjectionBehavior(IUnityContainer container)
        {
            this.container = container;
        }

        public IMethodReturn Invoke(IMethodInvocation input, GetNextInterceptionBehaviorDelegate getNext)
        {
            var pipeline = pipelines.GetOrAdd(input.MethodBase, method => new HandlerPipeline(GetHandlers(method, input.Target)));
            return pipeline.Invoke(input, (call, getNextHandler) => getNext()(call, getNext));
        }

        public IEnumerable<Type> GetRequiredInterfaces() => Type.EmptyTypes;

        public bool WillExecute => true;

        /// <summary>
        /// The handlers for a method, matched on the method called and on the target's method that implements it; ordered
        /// by their Order, those with no order (0) last.
        /// </summary>
        private IEnumerable<ICallHandler> GetHandlers(MethodBase method, object target)
        {
            var members = new List<MethodBase> { method };
            var implementation = FindImplementation(method, target?.GetType());
            if (implementation != null && implementation != method)
            {
                members.Add(implementation);
            }

            var interception = (Interception)container.Configure(typeof(Interception));
            var handlers = (interception?.Policies ?? Enumerable.Empty<PolicyDefinition>())
                .Where(policy => members.Any(policy.Matches))
                .SelectMany(policy => policy.GetHandlers())
                .Concat(members.SelectMany(member => member.GetCustomAttributes<HandlerAttribute>(true)
                                                           .Concat(member.DeclaringType.GetCustomAttributes<HandlerAttribute>(true)))
                               .Select(attribute => attribute.CreateHandler(container)))
                .ToList();

            return handlers.Where(handler => handler.Order != 0)
                           .OrderBy(handler => handler.Order)
                           .Concat(handlers.Where(handler => handler.Order == 0))
                           .ToList();
        }

        private static MethodBase FindImplementation(MethodBase method, Type targetType)
        {
            var interfaceType = method.DeclaringType;
            if (targetType == null || interfaceType == null || !interfaceType.IsInterface || !interfaceType.IsAssignableFrom(targetType))
            {
                return null;
            }

            var map = targetType.GetInterfaceMap(interfaceType);
            var index = Array.IndexOf(map.InterfaceMethods, method is MethodInfo info && info.IsGenericMethod ? info.GetGenericMethodDefinition() : method);
            return index < 0 ? null : map.TargetMethods[index];
        }
    }
}
