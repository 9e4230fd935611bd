/*
 * Registers a service whose instances come from a caller-supplied delegate, with a Transient
 * lifestyle unless changed.
 */
using System;
using ZentaNor.IoC.Interfaces;
using SimpleInjector;

namespace ZentaNor.IoC.SimpleInjector
{
    public class InstanceCreatorRegistration : IRegistration
    {
        private readonly Type instanceType;

        public InstanceCreatorRegistration(Type instanceType, Func<object> instanceCreator)
        {
            this.instanceType = instanceType;
            InstanceCreator = instanceCreator;
            Lifestyle = Lifestyle.Transient;
        }

        public Lifestyle Lifestyle { get; set; }
        public Func<object> InstanceCreator { get; set; }

        public virtual void Register(IInjectionContainer container)
        {
            var c = (container as SimpleInjectorWrapper)?.Container;

            // The lambda reads InstanceCreator on each call, so reassigning the property after
            // registration changes what is produced.
            c?.Register(instanceType, () => InstanceCreator(), Lifestyle);
        }
    }
}
