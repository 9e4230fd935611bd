// Stand-in for Unity.Interception 5's pipeline (Unity.Interception.PolicyInjection.Pipeline, .Policies, .InterceptionBehaviors):
// a call as it passes a proxy, its outcome, the call handlers and behaviours it goes through, and the rules that pick the handlers.
// Each step's getNext leads to the step after it, so a handler may call on more than once (a retry).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Unity.Interception.InterceptionBehaviors;

namespace Unity.Interception.PolicyInjection.Pipeline
{
    public interface IMethodInvocation
    {
        object[] Arguments { get; }

        IDictionary<string, object> InvocationContext { get; }

        object Target { get; }

        MethodBase MethodBase { get; }

        IMethodReturn CreateMethodReturn(object returnValue, params object[] outputs);

        IMethodReturn CreateExceptionMethodReturn(Exception ex);
    }

    public interface IMethodReturn
    {
        object ReturnValue { get; set; }

        Exception Exception { get; set; }
    }

    public delegate IMethodReturn InvokeHandlerDelegate(IMethodInvocation input, GetNextHandlerDelegate getNext);

    public delegate InvokeHandlerDelegate GetNextHandlerDelegate();

    public interface ICallHandler
    {
        IMethodReturn Invoke(IMethodInvocation input, GetNextHandlerDelegate getNext);

        int Order { get; set; }
    }

    public class HandlerPipeline
    {
        private readonly List<ICallHandler> handlers;

        public HandlerPipeline(IEnumerable<ICallHandler> handlers)
        {
            this.handlers = handlers.ToList();
        }

        public IMethodReturn Invoke(IMethodInvocation input, InvokeHandlerDelegate target) => Step(0, target)(input, null);

        private InvokeHandlerDelegate Step(int index, InvokeHandlerDelegate target) =>
            index == handlers.Count ? target : (input, _) => handlers[index].Invoke(input, () => Step(index + 1, target));
    }

    internal class MethodInvocation : IMethodInvocation
    {
        public MethodInvocation(object target, MethodBase methodBase, object[] arguments)
        {
            Target = target;
            MethodBase = methodBase;
            Arguments = arguments;
        }

        public object[] Arguments { get; }

        public IDictionary<string, object> InvocationContext { get; } = new Dictionary<string, object>();

        public object Target { get; }

        public MethodBase MethodBase { get; }

        /// <summary>
        /// The outputs are dropped in this stub; Unity's method return also carries them in
        /// Outputs.
        /// </summary>
        public IMethodReturn CreateMethodReturn(object returnValue, params object[] outputs) => new MethodReturn { ReturnValue = returnValue };

        public IMethodReturn CreateExceptionMethodReturn(Exception ex) => new MethodReturn { Exception = ex };

        internal IMethodReturn InvokeTarget()
        {
            try
            {
                return CreateMethodReturn(MethodBase.Invoke(Target, Arguments));
            }
            catch (TargetInvocationException ex)
            {
                return CreateExceptionMethodReturn(ex.InnerException);
            }
        }
    }

    internal class MethodReturn : IMethodReturn
    {
        public object ReturnValue { get; set; }

        public Exception Exception { get; set; }
    }
}

namespace Unity.Interception.PolicyInjection.Policies
{
    public interface IMatchingRule
    {
        bool Matches(MethodBase member);
    }
}

namespace Unity.Interception.InterceptionBehaviors
{
    using Unity.Interception.PolicyInjection.Pipeline;

    public delegate IMethodReturn InvokeInterceptionBehaviorDelegate(IMethodInvocation input, GetNextInterceptionBehaviorDelegate getNext);

    public delegate InvokeInterceptionBehaviorDelegate GetNextInterceptionBehaviorDelegate();

    public interface IInterceptionBehavior
    {
        IMethodReturn Invoke(IMethodInvocation input, GetNextInterceptionBehaviorDelegate getNext);

        IEnumerable<Type> GetRequiredInterfaces();

        bool WillExecute { get; }
    }
}
