/*
 * Registers a sequence of assemblies as a SimpleInjector collection registration when given the
 * SimpleInjector wrapper; any other container is skipped silently.
 */
using System.Collections.Generic;
using System.Reflection;
using ZentaNor.IoC.Interfaces;

namespace ZentaNor.IoC.SimpleInjector
{
    public class ArrayRegistration : IRegistration
    {
        public IEnumerable<Assembly> Registrations { get; set; }
        public void Register(IInjectionContainer container)
        {
            var c = (container as SimpleInjectorWrapper)?.Container;

            c?.Collection.Register(Registrations);
        }
    }
}
