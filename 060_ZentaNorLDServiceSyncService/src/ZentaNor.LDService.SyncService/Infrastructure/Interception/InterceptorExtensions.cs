using System;
using System.Linq.Expressions;
using Castle.DynamicProxy;
using SimpleInjector;

namespace ZentaNor.LDService.SyncService.Infrastructure.Interception
{
    public static class InterceptorExtensions
    {
        private static readonly ProxyGenerator generator = new ProxyGenerator();

        /// <summary>
        /// Wraps every instance of the services that the predicate picks in a proxy that calls the interceptor (resolved
        /// from the container) around each call; the interceptor registered last is called first.
        /// </summary>
        public static void InterceptWith<TInterceptor>(this Container container, Func<Type, bool> predicate)
            where TInterceptor : class, IInterceptor
        {
            container.ExpressionBuilt += (sender, e) =>
            {
                if (!predicate(e.RegisteredServiceType))
                {
                    return;
                }

                var interceptor = container.GetRegistration(typeof(TInterceptor), true).BuildExpression();
                e.Expression = Expression.Convert(
                    Expression.Call(typeof(InterceptorExtensions).GetMethod(nameof(CreateProxy), System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static),
                        Expression.Constant(e.RegisteredServiceType), interceptor, e.Expression),
                    e.RegisteredServiceType);
            };
        }

        private static object CreateProxy(Type serviceType, IInterceptor interceptor, object target) =>
            generator.CreateInterfaceProxyWithTargetInterface(serviceType, target, interceptor);
    }
}
