/*
 * Adds a SimpleInjector initializer that runs Initializer on each resolved TService instance.
 */
using System;
using ZentaNor.IoC.Interfaces;

namespace ZentaNor.IoC.SimpleInjector
{
    public class InitializerRegistration<TService> : IRegistration
        where TService : class
    {
        public Action<TService> Initializer { get; set; }

        public virtual void Register(IInjectionContainer container)
        {
            var c = container as SimpleInjectorWrapper;

            // The lambda reads the Initializer property per instance, so its value at resolve time
            // is used.
            c?.Container.RegisterInitializer<TService>(instance => Initializer(instance));
        }
    }
}
