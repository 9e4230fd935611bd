using System;
using System.Collections.Generic;
using Castle.DynamicProxy;

namespace ZentaNor.Tests.ClientCommon
{
    // The outside parties of a test (the Office application, the message boxes, the local database): each call is noted and answered by the test.
    public class Fake<T> : IInterceptor where T : class
    {
        private static readonly ProxyGenerator Generator = new ProxyGenerator();
        private readonly Func<IInvocation, object> answer;

        public Fake(Func<IInvocation, object> answer = null)
        {
            this.answer = answer;
            // A proxy without a target: every call ends in Intercept and nothing real runs.
            Object = Generator.CreateInterfaceProxyWithoutTarget<T>(this);
        }

        public T Object { get; }

        public List<string> Calls { get; } = new List<string>();

        public void Intercept(IInvocation invocation)
        {
            // Calls may come from the code's own threads, as with the Splunk uploader.
            lock (Calls)
            {
                Calls.Add(invocation.Method.Name);
            }

            var returnType = invocation.Method.ReturnType;
            // With no answer or a null one, value types get their default (0, false), references
            // and void get null; void is kept from Activator, which cannot create it.
            invocation.ReturnValue = answer?.Invoke(invocation)
                ?? (returnType.IsValueType && returnType != typeof(void) ? Activator.CreateInstance(returnType) : null);
        }
    }
}
