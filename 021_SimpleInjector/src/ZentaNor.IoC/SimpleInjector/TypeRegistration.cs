/*
 * Maps a service type to an implementation type in SimpleInjector; when From is null, To is
 * registered as itself.
 */
using System;
using ZentaNor.IoC.Interfaces;
using SimpleInjector;

namespace ZentaNor.IoC.SimpleInjector
{
    public class TypeRegistration : IRegistration
    {
        public TypeRegistration(Type from, Type to)
        {
            From = from;
            To = to;

            Lifestyle = Lifestyle.Transient;
        }

        public Type From { get; }
        public Type To { get; }
        public Lifestyle Lifestyle { get; set; }

        /// <summary>
        /// Uses From ?? To as the service and Transient unless Lifestyle was changed.
        /// GenericTypeRegistration overrides this method to register open generic definitions
        /// instead.
        /// </summary>
        public virtual void Register(IInjectionContainer container)
        {
            var c = (container as SimpleInjectorWrapper)?.Container;

            c?.Register(From ?? To, To, Lifestyle);
        }
    }
}
