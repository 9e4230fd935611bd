/*
 * Contract for a disposable container that collects registrations, directly or from modules, and
 * resolves objects by type. The add and register methods return a container so calls can be
 * chained, and the generic Resolve takes an optional Action<TType> argument.
 */
using System;
using System.Collections.Generic;
using System.Reflection;

namespace ZentaNor.IoC.Interfaces
{
    public interface IInjectionContainer : IDisposable
    {
        bool IsInitialized { get; set; }
        IInjectionContainer Parent { get; set; }
        IEnumerable<IRegistration> GetRegistrations();
        IInjectionContainer AddModule(IModule module);
        IInjectionContainer AddRegistration(IRegistration registration);
        IInjectionContainer RegisterItself();
        void ClearRegistrations();

        bool IsTypeRegistered<T>();

        object Resolve(Type type);

        TType Resolve<TType>(Action<TType> action = null) where TType : class;

        IEnumerable<Type> GetTypesToRegister<TService>(params Assembly[] assemblies);
    }
}
