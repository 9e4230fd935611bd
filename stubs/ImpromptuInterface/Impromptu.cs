// Stand-in for ImpromptuInterface: ActLike makes a dynamic object act as an interface. The proxy is made with Castle
// DynamicProxy; each call on it is handed to the dynamic object as a C# dynamic call (property get and set, method call).
using System;
using System.Collections.Concurrent;
using System.Dynamic;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;
using System.Runtime.CompilerServices;
using Castle.DynamicProxy;
using Microsoft.CSharp.RuntimeBinder;
using Binder = Microsoft.CSharp.RuntimeBinder.Binder;

namespace ImpromptuInterface
{
    public static class Impromptu
    {
        private static readonly ProxyGenerator Generator = new ProxyGenerator();

        public static TInterface ActLike<TInterface>(this object originalDynamic, params Type[] otherInterfaces) where TInterface : class =>
            (TInterface)Generator.CreateInterfaceProxyWithoutTarget(typeof(TInterface), otherInterfaces,
                new DynamicForwarder((IDynamicMetaObjectProvider)originalDynamic));

        private sealed class DynamicForwarder : IInterceptor
        {
            private static readonly ConcurrentDictionary<MethodInfo, Func<object[], object>> Calls =
                new ConcurrentDictionary<MethodInfo, Func<object[], object>>();
            private readonly IDynamicMetaObjectProvider target;

            public DynamicForwarder(IDynamicMetaObjectProvider target) => this.target = target;

            public void Intercept(IInvocation invocation)
            {
                var call = Calls.GetOrAdd(invocation.Method, MakeCall);
                var result = call(new object[] { target }.Concat(invocation.Arguments).ToArray());
                if (invocation.Method.ReturnType != typeof(void)) invocation.ReturnValue = result;
            }

            // The arguments go in as one array, so that a Type.Missing among them reaches the target as it is, unbound by reflection.
            private static Func<object[], object> MakeCall(MethodInfo method)
            {
                var count = method.GetParameters().Length;
                var names = Enumerable.Repeat(CSharpArgumentInfo.Create(CSharpArgumentInfoFlags.None, null), count + 1).ToArray();
                CallSiteBinder binder;
                if (method.IsSpecialName && method.Name.StartsWith("get_") && count == 0)
                    binder = Binder.GetMember(CSharpBinderFlags.None, method.Name.Substring(4), typeof(Impromptu), names);
                else if (method.IsSpecialName && method.Name.StartsWith("set_") && count == 1)
                    binder = Binder.SetMember(CSharpBinderFlags.None, method.Name.Substring(4), typeof(Impromptu), names);
                else
                    binder = Binder.InvokeMember(CSharpBinderFlags.None, method.Name, null, typeof(Impromptu), names);

                var arguments = Expression.Parameter(typeof(object[]), "arguments");
                var values = Enumerable.Range(0, count + 1).Select(i => Expression.ArrayIndex(arguments, Expression.Constant(i)));
                return Expression.Lambda<Func<object[], object>>(Expression.Dynamic(binder, typeof(object), values), arguments).Compile();
            }
        }
    }
}
