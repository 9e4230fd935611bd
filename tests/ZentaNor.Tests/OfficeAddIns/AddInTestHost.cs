using System;
using System.Collections.Generic;
using Castle.DynamicProxy;
using DecoratorAddin.Decorators;
using SimpleInjector;
using ZentaNor.Client.Common.Contracts.Infrastructure;
using ZentaNor.Client.Common.Contracts.Interfaces;
using ZentaNor.Decorators.Contract;
using ZentaNor.Decorators.Contract.DecoratorFactories;
using ZentaNor.IoC.SimpleInjector;

namespace ZentaNor.Tests.OfficeAddIns
{
    /// <summary>
    /// What an add-in's start puts in place before its documents are touched: the containers that the woven decorators and the
    /// COM retry wrapper ask for their services (a trace decorator that hands every exception on, no tracing).
    /// </summary>
    internal static class AddInTestHost
    {
        private static readonly ProxyGenerator Generator = new ProxyGenerator();
        private static readonly SimpleInjectorWrapper Container = new SimpleInjectorWrapper(new Container());

        static AddInTestHost()
        {
            var registrations = new SimpleInjectorRegistrationFactory();
            Container.AddRegistration(registrations.InstanceRegistration(Fake<IEnvironmentHelper>(new List<string>())));
            Container.AddRegistration(registrations.InstanceRegistration<ITraceLogCallDecorator>(new PassingTraceDecorator()));
            // What the trace decorator itself needs, for the add-ins (Outlook's ThisAddIn) that take it as a class from the container.
            Container.AddRegistration(registrations.InstanceRegistration(Fake<INdLogger>(new List<string>())));
            Container.AddRegistration(registrations.InstanceRegistration(Fake<ZentaNor.Decorators.MethodArgumentTransformation.ITraceMethodArgumentConverter>(new List<string>())));
        }

        /// <summary>Puts the add-in's containers in place; the tests that do so are of the collection that runs alone.</summary>
        public static void Start()
        {
            InjectionContainer.Current = Container;
            DecoratorsInjectionContainer.Current = Container;
        }

        /// <summary>A service of the host that records the names of the members called and answers their default values.</summary>
        public static T Fake<T>(List<string> calls) where T : class
            => Generator.CreateInterfaceProxyWithoutTarget<T>(new Recorder(calls));

        private class Recorder : IInterceptor
        {
            private readonly List<string> calls;

            public Recorder(List<string> calls) => this.calls = calls;

            public void Intercept(IInvocation invocation)
            {
                calls.Add(invocation.Method.Name + "(" + string.Join(", ", invocation.Arguments) + ")");
                var type = invocation.Method.ReturnType;
                invocation.ReturnValue = type.IsValueType && type != typeof(void) ? Activator.CreateInstance(type) : null;
            }
        }

        internal class PassingTraceDecorator : ITraceLogCallDecorator
        {
            public void OnEntry(CallInformation callInfo)
            {
            }

            public void OnExit(CallInformation callInfo, object returnValue)
            {
            }

            public bool OnException(CallInformation callInfo, Exception exception) => false;
        }
    }
}
