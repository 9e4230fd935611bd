/*
 * Builds the registration objects that modules hand to the container builder, with one factory
 * method per kind of registration. Modules reach it through the interface held by
 * BaseSimpleInjectorModule. The class fills in defaults, mostly a Transient lifestyle when none is
 * given, and chooses between the plain and the generic type registration. Nothing here touches a
 * container; each object does its work later, when the builder calls Register on it.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using ZentaNor.IoC.Interfaces;
using SimpleInjector;

namespace ZentaNor.IoC.SimpleInjector
{
    public interface ISimpleInjectorRegistrationFactory
    {
        IRegistration TypeRegistration<TFrom, TTo>(Lifestyle lifestyle = null) where TFrom : class where TTo : TFrom;

        IRegistration TypeRegistration(Type from, Type to, Lifestyle lifestyle = null);

        IRegistration TypeRegistration<TType>(Lifestyle lifestyle = null) where TType : class;

        IRegistration InstanceCreatorRegistration<TType>(Func<object> instanceCreator, Lifestyle lifestyle = null)
            where TType : class;

        IRegistration InstanceRegistration<TType>(TType instance, Lifestyle lifestyle = null) where TType : class;

        /// <summary>
        /// TInjectionTarget is the consumer class that receives the instance, and TType is both
        /// service and implementation.
        /// </summary>
        IRegistration ConditionalRegistration<TInjectionTarget, TType>(TType instance, Lifestyle lifestyle = null);

        IRegistration ConditionalRegistration<TFrom, TType>(TType               instance,
                                                                     Func<PredicateContext, bool> predicate,
                                                                     Lifestyle                    lifestyle = null);

        IRegistration ConditionalRegistration<TService, TConcrete>(Func<PredicateContext, bool> predicate,
                                                                        Lifestyle                    lifestyle = null);

        IRegistration FactoryConditionalRegistration(Type                              serviceType,
                                                          Func<TypeFactoryContext, Type>    implementationTypeFactory,
                                                          Lifestyle                         lifeStyle,
                                                          Func<PredicateContext, bool>      predicate);

        IRegistration InitializerRegistration<TService>(Action<TService> initializer) where TService : class;

        IRegistration OpenGenericRegistration(Type registrationGenericType, Assembly assembly);

        IRegistration OpenGenericRegistration(Type genericServiceType,
                                              Type genericImplementationType,
                                              Lifestyle lifestyle = null);

        IRegistration ArrayRegistration(IEnumerable<Assembly> registrations);

        IRegistration CustomRegistration(Action<Container> registrationAction);
    }

    public class SimpleInjectorRegistrationFactory : ISimpleInjectorRegistrationFactory
    {
        /// <summary>
        /// The key is the static type argument, not the runtime type of the object. Example:
        /// InstanceRegistration&lt;IFoo&gt;(new Foo()) registers under IFoo and is compared with
        /// other registrations by IFoo.
        /// </summary>
        public IRegistration InstanceRegistration<TType>(TType instance, Lifestyle lifestyle = null) where TType : class
        {
            return new InstanceRegistration(typeof(TType)) {Instance = instance};
        }

        /// <summary>
        /// The TTo : TFrom constraint checks compatibility at compile time. A generic TTo goes
        /// through GetTypeRegistration to the generic subclass, and a null lifestyle becomes
        /// Transient.
        /// </summary>
        public IRegistration TypeRegistration<TFrom, TTo>(Lifestyle lifestyle = null)
            where TFrom : class where TTo : TFrom
        {
            var registration = GetTypeRegistration(typeof(TFrom), typeof(TTo));

            registration.Lifestyle = lifestyle ?? Lifestyle.Transient;

            return registration;
        }

        /// <summary>
        /// Same as the generic overload, but with no compile-time check that to is compatible with
        /// from.
        /// </summary>
        public IRegistration TypeRegistration(Type from, Type to, Lifestyle lifestyle = null)
        {
            var registration = GetTypeRegistration(from, to);

            registration.Lifestyle = lifestyle ?? Lifestyle.Transient;

            return registration;
        }

        /// <summary>
        /// From is left null, so TType is both the service key and the implementation. This path
        /// always builds a plain TypeRegistration, even when TType is generic.
        /// </summary>
        public IRegistration TypeRegistration<TType>(Lifestyle lifestyle = null) where TType : class
        {
            return new TypeRegistration(null, typeof(TType)) {Lifestyle = lifestyle ??Lifestyle.Transient };
        }

        /// <summary>
        /// The creator delegate is stored as given, and its result is registered under TType.
        /// </summary>
        public IRegistration InstanceCreatorRegistration<TType>(Func<object> instanceCreator,
                                                                 Lifestyle    lifestyle = null) where TType : class
        {
            return new InstanceCreatorRegistration(typeof(TType), instanceCreator)
                   {Lifestyle = lifestyle ?? Lifestyle.Transient};
        }

        /// <summary>
        /// The instance may be null, in which case the container constructs TType itself. A null
        /// lifestyle stays null here and only becomes Transient when Register runs.
        /// </summary>
        public IRegistration ConditionalRegistration<TInjectionTarget, TType>(TType     instance,
                                                                                Lifestyle lifestyle = null
                                                                                
                                                                                )
        {
            return new ConditionalRegistration(typeof(TType), typeof(TInjectionTarget))
                   {
                       Instance = instance,
                       Lifestyle = lifestyle
                   };
        }

        /// <summary>
        /// TFrom is the service type and TType the implementation; the caller's predicate decides
        /// each injection point.
        /// </summary>
        public IRegistration ConditionalRegistration<TFrom, TType>(TType     instance,
                                                                                Func<PredicateContext, bool> predicate,
                                                                                Lifestyle lifestyle = null
                                                                          )
        {
            return new ConditionalRegistration(typeof(TFrom), typeof(TType), predicate)
                   {
                       Instance  = instance,
                       Lifestyle = lifestyle
                   };
        }

        /// <summary>
        /// No instance is set, so the container constructs TConcrete wherever the predicate holds
        /// for TService.
        /// </summary>
        public IRegistration ConditionalRegistration<TService, TConcrete>(Func<PredicateContext, bool> predicate,
                                                                               Lifestyle lifestyle = null)
        {
            return new ConditionalRegistration(typeof(TService), typeof(TConcrete), predicate)
                   {
                       Lifestyle = lifestyle
                   };
        }

        /// <summary>
        /// lifeStyle is passed through unchanged; a null value becomes Transient only inside
        /// Register.
        /// </summary>
        public IRegistration FactoryConditionalRegistration(Type                              serviceType,
                                                                Func<TypeFactoryContext, Type>    implementationTypeFactory,
                                                                Lifestyle                         lifeStyle,
                                                                Func<PredicateContext, bool>      predicate)
        {
            return new FactoryConditionalRegistration(serviceType, implementationTypeFactory, lifeStyle, predicate);
        }

        /// <summary>
        /// The initializer runs on each resolved TService once the registration has been applied.
        /// </summary>
        public IRegistration InitializerRegistration<TService>(Action<TService> initializer) where TService : class
        {
            return new InitializerRegistration<TService>()
                   {
                       Initializer = initializer
                   };
        }

        /// <summary>
        /// Lifestyle is left null, which the assembly branch of OpenGenericRegistration does not
        /// read.
        /// </summary>
        public IRegistration OpenGenericRegistration(Type registrationGenericType, Assembly assembly)
        {
            return new OpenGenericRegistration()
                   {
                       ServiceType       = registrationGenericType,
                       Assembly             = assembly
                   };
        }

        /// <summary>
        /// Without an assembly, the registration maps the open service directly to the open
        /// implementation, Transient by default.
        /// </summary>
        public IRegistration OpenGenericRegistration(Type genericServiceType, Type genericImplementationType, Lifestyle lifestyle = null)
        {
            return new OpenGenericRegistration()
                   {
                       ServiceType        = genericServiceType,
                       ImplementationType = genericImplementationType,
                       Lifestyle = lifestyle ?? Lifestyle.Transient
                   };
        }

        /// <summary>
        /// The sequence is stored by reference. The comparer enumerates it for SequenceEqual and
        /// Register enumerates it again, so a lazy sequence is evaluated each time.
        /// </summary>
        public IRegistration ArrayRegistration(IEnumerable<Assembly> registrations)
        {
            return new ArrayRegistration()
                   {
                       Registrations = registrations
                   };
        }

        /// <summary>
        /// The action receives the raw SimpleInjector container when the registration is applied to
        /// the wrapper.
        /// </summary>
        public IRegistration CustomRegistration(Action<Container> registrationAction)
        {
            return new CustomRegistration(registrationAction);
        }

        /// <summary>
        /// IsGenericType is also true for closed generics. Example: to = Handler&lt;int&gt; yields
        /// a GenericTypeRegistration, which registers the open Handler&lt;&gt; definition in batch
        /// across its assembly.
        /// </summary>
        private TypeRegistration GetTypeRegistration(Type from, Type to)
        {
            return to.IsGenericType ? new GenericTypeRegistration(from, to) : new TypeRegistration(from, to);
        }
    }
}
