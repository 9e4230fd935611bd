using System;
using System.Collections.Generic;
using Castle.DynamicProxy;
using SimpleInjector;
using ZentaNor.Client.Common.Contracts.Infrastructure;
using ZentaNor.Client.AddIn.Dal;
using ZentaNor.Client.Common.Contracts.Interfaces;
using ZentaNor.Decorators.Contract.DecoratorFactories;
using ZentaNor.IoC.SimpleInjector;

namespace ZentaNor.Tests.OfficeAddIns
{
    /// <summary>
    /// What an add-in's start puts in place before its documents are touched: the containers that the woven decorators and the
    /// COM retry wrapper ask for their services (the add-ins' DalModule, with its trace decorator; tracing is off).
    /// </summary>
    internal static class AddInTestHost
    {
        /// <summary>
        /// One generator serves all fakes, so each proxy type is built once.
        /// </summary>
        private static readonly ProxyGenerator Generator = new ProxyGenerator();
        /// <summary>
        /// Built once per domain by the static constructor. Every test that calls Start shares it.
        /// </summary>
        private static readonly SimpleInjectorWrapper Container = new SimpleInjectorWrapper(new Container());

        static AddInTestHost()
        {
            var registrations = new SimpleInjectorRegistrationFactory();
            // The calls this fake records are not kept.
            Container.AddRegistration(registrations.InstanceRegistration(Fake<IEnvironmentHelper>(new List<string>())));
            Container.AddRegistration(registrations.TypeRegistration<IExceptionLogger, ClientCore.RecordingExceptionLogger>(Lifestyle.Singleton));
            // The add-ins' own DAL registrations, trace decorator included, as an add-in's start
            // adds them.
            foreach (var registration in new DalModule(registrations).GetRegistrations())
            {
                Container.AddRegistration(registration);
            }
        }

        /// <summary>Puts the add-in's containers in place; the tests that do so are of the collection that runs alone.</summary>
        public static void Start()
        {
            // Both globals point at the same container. Setting process-wide statics is why the
            // tests that call this run alone.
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
                // Recorded as "Name(arg, arg)", e.g. "StartProcess(/docs/Budget.pdf)". The tests
                // compare these strings exactly.
                calls.Add(invocation.Method.Name + "(" + string.Join(", ", invocation.Arguments) + ")");
                var type = invocation.Method.ReturnType;
                // A value-type result cannot be left null, so it gets its default (false, 0). Void
                // and reference results stay null. Setters store nothing.
                invocation.ReturnValue = type.IsValueType && type != typeof(void) ? Activator.CreateInstance(type) : null;
            }
        }
    }
}
