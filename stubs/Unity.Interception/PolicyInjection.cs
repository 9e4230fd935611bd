// Stand-in for Unity.Interception 5's policy injection (Unity.Interception.PolicyInjection, .MatchingRules) and its
// TransparentProxyInterceptor: PolicyInjectionBehavior runs a call through the handlers of every policy of the container's
// Interception extension whose rules all match the method (the method called or the target's method that implements it),
// ordered by their Order, those with no order (0) last.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Unity.Interception.ContainerIntegration;
using Unity.Interception.InterceptionBehaviors;
using Unity.Interception.PolicyInjection.Pipeline;
using Unity.Interception.PolicyInjection.Policies;

namespace Unity.Interception.PolicyInjection
{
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

        private IEnumerable<ICallHandler> GetHandlers(MethodBase method, object target)
        {
            var members = new List<MethodBase> { method };
            var interfaceType = method.DeclaringType;
            if (target != null && interfaceType != null && interfaceType.IsInterface && interfaceType.IsInstanceOfType(target))
            {
                var map = target.GetType().GetInterfaceMap(interfaceType);
                var index = Array.IndexOf(map.InterfaceMethods, method is MethodInfo info && info.IsGenericMethod ? info.GetGenericMethodDefinition() : method);
                if (index >= 0)
                {
                    members.Add(map.TargetMethods[index]);
                }
            }

            var interception = container.IsRegistered(typeof(ContainerIntegration.Interception))
                ? (ContainerIntegration.Interception)container.Resolve(typeof(ContainerIntegration.Interception), null)
                : null;
            var handlers = (interception?.Policies ?? Enumerable.Empty<PolicyDefinition>())
                .Where(policy => members.Any(policy.Matches))
                .SelectMany(policy => policy.GetHandlers())
                .ToList();
            return handlers.Where(handler => handler.Order != 0)
                           .OrderBy(handler => handler.Order)
                           .Concat(handlers.Where(handler => handler.Order == 0))
                           .ToList();
        }
    }
}

namespace Unity.Interception.PolicyInjection.MatchingRules
{
    /// <summary>Matches the members of the types named (full or short names).</summary>
    public class TypeMatchingRule : IMatchingRule
    {
        private readonly List<MatchingInfo> matches;

        public TypeMatchingRule(IEnumerable<MatchingInfo> matches)
        {
            this.matches = matches.ToList();
        }

        public bool Matches(MethodBase member) =>
            member.DeclaringType != null &&
            matches.Any(match => match.Match == member.DeclaringType.FullName || match.Match == member.DeclaringType.Name);
    }

    public class MatchingInfo
    {
        public MatchingInfo(string nameToMatch)
        {
            Match = nameToMatch;
        }

        public string Match { get; }
    }
}

namespace Unity.Interception.Interceptors.InstanceInterceptors.TransparentProxyInterception
{
    /// <summary>Intercepts the calls of the registered interface (with a Castle proxy of the interface, in place of a remoting proxy).</summary>
    public class TransparentProxyInterceptor : InterfaceProxyInterceptor
    {
    }
}
