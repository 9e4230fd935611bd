/*
 * Registers one fixed object under InstanceType, so every resolve of that type returns the same
 * Instance.
 */
using System;
using ZentaNor.IoC.Interfaces;

namespace ZentaNor.IoC.SimpleInjector
{
    public class InstanceRegistration : IRegistration
    {
        public InstanceRegistration(Type instanceType)
        {
            InstanceType = instanceType;
        }

        public Type   InstanceType { get; set; }
        public object Instance     { get; set; }

        public virtual void Register(IInjectionContainer container)
        {
            // Nothing is registered unless the container is the SimpleInjector wrapper.
            var c = (container as SimpleInjectorWrapper)?.Container;

            c?.RegisterInstance(InstanceType, Instance);
        }
    }
}
