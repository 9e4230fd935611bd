/*
 * Builds an injection container from a list of modules and merges their registrations so that
 * overrides win; it can also layer the result onto a parent container. GetRegistrations yields
 * each module's registrations minus those that the comparer says an override replaces, followed by
 * all overrides. Both InitializeContainer variants add every registration first, then call
 * RegisterItself and set IsInitialized, so the container registers itself last.
 */
using System.Collections.Generic;
using System.Linq;
using ZentaNor.IoC.Interfaces;
using SimpleInjector;

namespace ZentaNor.IoC.SimpleInjector
{
    public abstract class InjectionContainerBuilderBase : IInjectionContainerBuilder
    {
        private readonly IInjectionContainer   injectionContainer;
        private readonly IRegistrationsComparer comparer;

        protected InjectionContainerBuilderBase(IInjectionContainer   injectionContainer,
                                                IRegistrationsComparer comparer)
        {
            this.injectionContainer = injectionContainer;
            this.comparer = comparer;
            Modules = new List<IModule>();
        }

        protected List<IModule> Modules { get; }

        /// <summary>
        /// Example: a base TypeRegistration(IFoo, Foo) and an override TypeRegistration(IFoo,
        /// FakeFoo) share the key IFoo, so Foo is dropped and FakeFoo is appended at the end.
        /// </summary>
        protected IEnumerable<IRegistration> GetRegistrations()
        {
            var newRegistrations = Modules.SelectMany(module => module.GetRegistrations())
                                          .ToList();

            // overrides stays a deferred query, so each module's GetOverrideRegistrations runs
            // again for every registration tested below and once more in AddRange.
            var overrides = Modules.SelectMany(module => module.GetOverrideRegistrations());

            // Distinct removes repeated registrations by their own equality before the override
            // filter runs.
            newRegistrations = newRegistrations
                .Distinct()
                .Where(registration => !overrides.Any(@override => comparer.WillOverride(registration, @override)))
                .ToList();

            newRegistrations.AddRange(overrides);

            return newRegistrations;
        }

        public virtual IInjectionContainer InitializeContainer()
        {
            foreach (var registration in GetRegistrations())
            {
                injectionContainer.AddRegistration(registration);
            }

            injectionContainer.RegisterItself();
            injectionContainer.IsInitialized = true;

            return injectionContainer;
        }

        public virtual IInjectionContainer InitializeContainer(IInjectionContainer parentContainer)
        {
            var parentRegistrations = parentContainer.GetRegistrations();

            var newRegistrations = GetRegistrations();

            // Parent registrations that a new registration replaces are left out, so the child's
            // own registrations take their place.
            var registrationsToAdd = parentRegistrations
                .Distinct()
                .Where(x => !newRegistrations.Any(y => comparer.WillOverride(x, y)))
                .ToList();

            injectionContainer.ClearRegistrations();

            foreach (var registration in newRegistrations)
            {
                injectionContainer.AddRegistration(registration);
            }

            // Setting Parent ties the two lifetimes: disposing a SimpleInjectorWrapper also
            // disposes its Parent.
            injectionContainer.Parent = parentContainer;

            foreach (var registration in registrationsToAdd)
            {
                IRegistration instanceRegistration = null;

                if (parentContainer != null)
                {
                    // Inherited singletons are not re-created. The child gets a singleton creator
                    // that resolves the same key from the parent, so both containers share the
                    // parent's instance. Other inherited registrations are added unchanged, so the
                    // child builds its own instances for them.
                    if (registration is TypeRegistration oldRegistration &&
                        oldRegistration.Lifestyle == Lifestyle.Singleton)
                    {
                        instanceRegistration =
                            new InstanceCreatorRegistration(oldRegistration.From ?? oldRegistration.To,
                                                            () =>
                                                                parentContainer.Resolve(oldRegistration.From ??
                                                                                        oldRegistration.To))
                            {
                                Lifestyle = Lifestyle.Singleton
                            };
                    }

                    injectionContainer.AddRegistration(instanceRegistration ?? registration);
                }
            }

            injectionContainer.RegisterItself();
            injectionContainer.IsInitialized = true;
            return injectionContainer;
        }
    }
}
