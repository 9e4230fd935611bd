/*
 * Abstract container base that keeps a list of registrations and of added module names, and has
 * each registration register itself against the container, while derived classes supply resolving,
 * type scanning and self-registration. AddRegistration and AddModule return the container so calls
 * can be chained, and disposing also disposes the Parent container.
 */
using ZentaNor.IoC.Interfaces;
using System;
using System.Collections.Generic;
using System.Reflection;

namespace ZentaNor.IoC
{
    public abstract class InjectionContainerBase : IInjectionContainer
    {
        protected InjectionContainerBase()
        {
            RegisteredModulesNames = new List<string>();
            Registrations = new List<IRegistration>();
        }

        public abstract IInjectionContainer RegisterItself();

        /// <summary>
        /// Stores the registration before calling its Register, so the list already holds it while
        /// Register runs.
        /// </summary>
        public virtual IInjectionContainer AddRegistration(IRegistration registration)
        {
            Registrations.Add(registration);
            registration.Register(this);

            return this;
        }
        public virtual IEnumerable<IRegistration> GetRegistrations()
        {
            return Registrations;
        }

        public virtual IInjectionContainer AddModule(IModule module)
        {
            // Modules are keyed by assembly-qualified type name, so a second instance of the same
            // module type adds nothing.
            var moduleName = module.GetType().AssemblyQualifiedName;

            if (!RegisteredModulesNames.Contains(moduleName))
            {
                var registrations = module.GetRegistrations();
                foreach (var registration in registrations)
                {
                    registration.Register(this);
                    Registrations.Add(registration);
                }
                RegisteredModulesNames.Add(moduleName);
            }

            return this;
        }

        public void ClearRegistrations()
        {
            // Module names are kept, so modules added earlier are still skipped by AddModule.
            Registrations.Clear();
        }

        public abstract bool IsTypeRegistered<T>();

        public abstract object Resolve(Type type);

        public abstract TType Resolve<TType>(Action<TType> action = null) where TType : class;

        public abstract IEnumerable<Type> GetTypesToRegister<TService>(params Assembly[] assemblies);

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
            // DisposedValue makes repeated calls do nothing, so Parent is disposed at most once
            // through this object.
            if (!DisposedValue)
            {
                if (disposing)
                {
                    Parent?.Dispose();
                }
                DisposedValue = true;
            }
        }

        protected bool DisposedValue { get; set; }

        protected List<IRegistration> Registrations { get; set; }
        protected List<string> RegisteredModulesNames { get; set; }
        public IInjectionContainer Parent { get; set; }

        public bool IsInitialized { get; set; }
    }
}
