/*
 * Adapts a Unity container to the IInjectionContainer interface. Modules and registrations
 * register themselves against this wrapper, and resolution is passed to the wrapped container.
 * Modules are remembered by type, so each module type is added once per wrapper.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using Microsoft.Practices.Unity;
using ZentaNor.IoC.Interfaces;

namespace ZentaNor.SyncClient.Common.Infrastructure.ConcreteEntity
{
    public class UnityContainerWrapper: IInjectionContainer
    {
        /// <summary>
        /// Holds the assembly-qualified type names of modules already added.
        /// </summary>
        private readonly List<string> registeredModules;
        public IUnityContainer Container { get; }
        public UnityContainerWrapper(IUnityContainer container)
        {
            Container = container;
            registeredModules = new List<string>();
        }


        public bool IsInitialized
        {
            get;
            set;
        }

        public IInjectionContainer Parent
        { get;
            set;
        }

        public IEnumerable<IRegistration>GetRegistrations()
        { 
            throw new NotImplementedException();
        }

        public virtual IInjectionContainer AddModule(IModule module)
        {
            var moduleName = module.GetType()
                                    .AssemblyQualifiedName;

            // Adding a second instance of an already added module type does nothing, even if its
            // registrations differ.
            if (!registeredModules.Contains(moduleName))
            {
                foreach (var registration in module.GetRegistrations())
                {
                    registration.Register(this);
                }

                // The module is recorded only after its registrations run, so a registration that
                // throws leaves it unrecorded and a later AddModule tries it again.
                registeredModules.Add(moduleName);
            }

            return this;
        }

        public virtual IInjectionContainer AddRegistration(IRegistration registration)
        {
            // There is no duplicate check here, so passing the same registration twice runs it
            // twice.
            registration.Register(this);

            return this;
        }

        public IInjectionContainer RegisterItself()
        {
            // Registered with a container-controlled lifetime, so resolving IInjectionContainer
            // returns this wrapper instance.
            Container.RegisterInstance<IInjectionContainer>(this, new ContainerControlledLifetimeManager());

            return this;
        }

        public void ClearRegistrations()
        { 
            throw new NotImplementedException();
        }

        public object Resolve(Type type)
        {
            return Container.Resolve(type);
        }

        public TType Resolve<TType>(Action<TType> action = null)
            where  TType:class
        {
            var resolvedItem = Container.Resolve<TType>();

            // The optional action runs on the resolved instance before it is returned.
            action?.Invoke(resolvedItem);

            return resolvedItem;
        }

        public bool IsTypeRegistered<T>()
        {
            return Container.IsRegistered<T>(); 
        }


        #region would be good to have

        public IEnumerable<Type> GetTypesToRegister<TService>(params Assembly[] assemblies)
        {
            throw new NotImplementedException();
        }

        public void Dispose()
        {
            throw new NotImplementedException();
        }

        #endregion
    }
}
