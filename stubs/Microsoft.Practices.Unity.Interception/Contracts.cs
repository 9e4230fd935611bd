// Stand-in for Unity 4's interception contracts (Microsoft.Practices.Unity.InterceptionExtension): a call as it passes a
// proxy, its outcome, the behaviours and call handlers it goes through, and the rules that pick the handlers.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using Microsoft.Practices.Unity;

namespace Microsoft.Practices.Unity.InterceptionExtension
{
    /// <summary>A call of a method through a proxy.</summary>
    public interface IMethodInvocation
    {
        IParameterCollection Arguments { get; }

        IDictionary<string, object> InvocationContext { get; }

        object Target { get; }

        MethodBase MethodBase { get; }

        IMethodReturn CreateMethodReturn(object returnValue, params object[] outputs);

        IMethodReturn CreateExceptionMethodReturn(Exception ex);
    }

    /// <summary>The outcome of a call: its return value or the exception it threw.</summary>
    public interface IMethodReturn
    {
        object ReturnValue { get; set; }

        Exception Exception { get; set; }
    }

    /// <summary>The arguments of a call, in the order of the method's parameters.</summary>
    public interface IParameterCollection : IList
    {
        string ParameterName(int index);
    }

    public delegate IMethodReturn InvokeHandlerDelegate(IMethodInvocation input, GetNextHandlerDelegate getNext);

    public delegate InvokeHandlerDelegate GetNextHandlerDelegate();

    /// <summary>A step of a policy's pipeline around a call.</summary>
    public interface ICallHandler
    {
        IMethodReturn Invoke(IMethodInvocation input, GetNextHandlerDelegate getNext);

        int Order { get; set; }
    }

    public delegate IMethodReturn InvokeInterceptionBehaviorDelegate(IMethodInvocation input, GetNextInterceptionBehaviorDelegate getNext);

    public delegate InvokeInterceptionBehaviorDelegate GetNextInterceptionBehaviorDelegate();

    /// <summary>A step around every call that passes a proxy.</summary>
    public interface IInterceptionBehavior
    {
        IMethodReturn Invoke(IMethodInvocation input, GetNextInterceptionBehaviorDelegate getNext);

        IEnumerable<Type> GetRequiredInterfaces();

        bool WillExecute { get; }
    }

    /// <summary>Tells whether a policy applies to a method.</summary>
    public interface IMatchingRule
    {
        bool Matches(MethodBase member);
    }

    /// <summary>Put on a method, or on a type for all its methods, it adds the handler it creates to their calls.</summary>
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Interface | AttributeTargets.Method | AttributeTargets.Property, Inherited = true)]
    public abstract class HandlerAttribute : Attribute
    {
        public abstract ICallHandler CreateHandler(IUnityContainer container);

        public int Order { get; set; }
    }
}
