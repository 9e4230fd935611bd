/*
 * Registers a service conditionally with SimpleInjector. A factory delegate chooses the
 * implementation type for each consumer, and the registration applies only where the predicate
 * holds.
 */
using System;
using ZentaNor.IoC.Interfaces;
using SimpleInjector;

namespace ZentaNor.IoC.SimpleInjector
{
    public class FactoryConditionalRegistration : IRegistration
    {
        private readonly Type                             serviceType;
        private readonly Func<TypeFactoryContext, Type>   implementationTypeFactory;
        private readonly Lifestyle                        lifeStyle;
        private readonly Func<PredicateContext, bool>     predicate;

        public FactoryConditionalRegistration(Type                              serviceType,
                                              Func<TypeFactoryContext, Type>    implementationTypeFactory,
                                              Lifestyle                         lifeStyle,
                                              Func<PredicateContext, bool>      predicate)
        {
            this.serviceType = serviceType;
            this.implementationTypeFactory = implementationTypeFactory;
            this.lifeStyle = lifeStyle;
            this.predicate = predicate;
        }

        public virtual void Register(IInjectionContainer container)
        {
            // A null lifestyle falls back to Transient locally, without changing the stored field.
            var l = lifeStyle ?? Lifestyle.Transient;

            var c = (container as SimpleInjectorWrapper)?.Container;

            // If the container is not the wrapper, c is null and nothing is registered. Otherwise
            // the factory is handed the type factory context for each consumer.
            c?.RegisterConditional(serviceType, implementationTypeFactory, l, context => predicate(context));
        }
    }
}
