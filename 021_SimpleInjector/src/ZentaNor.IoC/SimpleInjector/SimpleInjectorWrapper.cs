/*
 * Adapts a SimpleInjector container to the library's container base, forwarding registration
 * checks, resolution and type scanning to it.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using ZentaNor.IoC.Interfaces;
using SimpleInjector;

namespace ZentaNor.IoC.SimpleInjector
{
    public class SimpleInjectorWrapper : InjectionContainerBase
    {
        public SimpleInjectorWrapper(Container container)
        {
            Container = container;
        }

        public Container Container { get; }

        public override bool IsTypeRegistered<T>()
        {
            return Container.GetRegistration(typeof(T)) != null;
        }

        /// <summary>
        /// Registers this wrapper under IInjectionContainer, so resolved components can receive the
        /// container itself.
        /// </summary>
        public override IInjectionContainer RegisterItself()
        {
            Container.RegisterInstance<IInjectionContainer>(this);

            return this;
        }

        public override object Resolve(Type type)
        {
            return Container.GetInstance(type);
        }

        /// <summary>
        /// The optional action runs on the resolved instance before the instance is returned.
        /// </summary>
        public override TType Resolve<TType>(Action<TType> action = null)
        {
            var instance = Container.GetInstance<TType>();

            action?.Invoke(instance);

            return instance;
        }

        public override IEnumerable<Type> GetTypesToRegister<TService>(params Assembly[] assemblies) =>
            Container.GetTypesToRegister<TService>(assemblies);

        /// <summary>
        /// Disposing the wrapper also disposes its Parent, so disposing a child container disposes
        /// the whole parent chain. The DisposedValue flag makes repeat calls do nothing.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (!DisposedValue)
            {
                if (disposing)
                {
                    Container?.Dispose();
                    Parent?.Dispose();
                }

                DisposedValue = true;
            }
        }
    }
}
