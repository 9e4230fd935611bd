/*
 * Base for modules that supply registrations to a container builder; subclasses list their
 * registrations and may list overrides, built through the shared factory.
 */
using System.Collections.Generic;
using ZentaNor.IoC.Interfaces;

namespace ZentaNor.IoC.SimpleInjector
{
    public abstract class BaseSimpleInjectorModule : IModule
    {
        protected BaseSimpleInjectorModule(ISimpleInjectorRegistrationFactory registrationFactory)
        {
            RegistrationsFactory = registrationFactory;
        }

        protected ISimpleInjectorRegistrationFactory RegistrationsFactory { get; }

        public abstract ICollection<IRegistration> GetRegistrations();

        /// <summary>
        /// Returns a new empty list on each call, so a module that keeps this default replaces
        /// nothing.
        /// </summary>
        public virtual ICollection<IRegistration> GetOverrideRegistrations() => new List<IRegistration>();
    }
}
