/*
 * Registers a type with SimpleInjector so that it is injected only where a predicate holds. The
 * predicate is either supplied by the caller or checks that the consuming class is a given type.
 * An optional fixed Instance is returned in place of a constructed object.
 */
using System;
using ZentaNor.IoC.Interfaces;
using SimpleInjector;

namespace ZentaNor.IoC.SimpleInjector
{
    public class ConditionalRegistration : IRegistration
    {
        private readonly Type instanceType;
        private readonly Type serviceType;
        private readonly Func<PredicateContext, bool> predicate;

        /// <summary>
        /// Service and implementation are the same type here. The predicate matches only consumers
        /// whose implementation type equals injectionTargetType.
        /// </summary>
        public ConditionalRegistration(Type instanceType, Type injectionTargetType)
        {
            this.instanceType = instanceType;
            serviceType = instanceType;
            predicate = context => InjectedInto(context, injectionTargetType);
        }

        public ConditionalRegistration(Type serviceType, Type instanceType, Func<PredicateContext, bool> predicate)
        {
            this.serviceType = serviceType;
            this.instanceType = instanceType;
            this.predicate = predicate;
        }

        public Lifestyle Lifestyle { get; set; }
        public object Instance { get; set; }

        private bool InjectedInto(PredicateContext c, Type type) => c.Consumer.ImplementationType == type;

        public virtual void Register(IInjectionContainer container)
        {
            // A null Lifestyle is replaced with Transient and written back to the property.
            Lifestyle = Lifestyle ?? Lifestyle.Transient;

            var c = (container as SimpleInjectorWrapper)?.Container;

            // The delegate reads Instance when the container calls it, so a later change to the
            // property is seen. Without an Instance, the container constructs instanceType itself.
            var registration = Instance == null
                ? Lifestyle.CreateRegistration(instanceType, c)
                : Lifestyle.CreateRegistration(instanceType, () => Instance, c);

            c?.RegisterConditional(serviceType, registration, context => predicate(context));
        }
    }
}
