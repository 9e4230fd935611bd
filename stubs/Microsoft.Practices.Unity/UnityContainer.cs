// Stand-in for Unity 4's UnityContainer (Microsoft.Practices.Unity). The registrations and the building of objects are
// handed on to a Unity 5 container (package Unity 5.11); this class keeps the Unity 4 API: its lifetime managers,
// injection members, [Dependency] properties and container extensions.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace Microsoft.Practices.Unity
{
    public class UnityContainer : IUnityContainer
    {
        private readonly global::Unity.IUnityContainer container = new global::Unity.UnityContainer();

        private readonly List<UnityContainerExtension> extensions = new List<UnityContainerExtension>();

        public UnityContainer()
        {
            // Objects that ask for the container in their constructor get this one.
            container.RegisterInstance(typeof(IUnityContainer), null, this, new global::Unity.Lifetime.ExternallyControlledLifetimeManager());
        }

        public IUnityContainer RegisterType(Type from, Type to, string name, LifetimeManager lifetimeManager, params InjectionMember[] injectionMembers)
        {
            from = from ?? to;
            to = to ?? from;
            injectionMembers = injectionMembers ?? new InjectionMember[0];
            var members = injectionMembers.Select(member => member.CreateUnityMember())
                                          .Where(member => member != null)
                                          .Concat(DependencyProperties(to))
                                          .ToArray();
            var lifetime = lifetimeManager?.CreateUnityLifetime();
            var wrappers = injectionMembers.Where(member => member.WrapsBuiltObject).ToArray();

            if (to.IsArray && from != to)
            {
                // Unity 5 fills an array with the named registrations of its element type only when the array type itself is resolved.
                container.RegisterFactory(from, name, (c, t, n) => c.Resolve(to, null), (global::Unity.Lifetime.IFactoryLifetimeManager)lifetime);
                return this;
            }

            if (wrappers.Length == 0)
            {
                container.RegisterType(from, to, name, (global::Unity.Lifetime.ITypeLifetimeManager)lifetime, members);
                return this;
            }

            // The object is built under a name of its own, then each wrapping member (an interceptor) hands out its wrapper.
            var buildName = $"{name}->{to.AssemblyQualifiedName} built for {from.AssemblyQualifiedName}";
            container.RegisterType(to, to, buildName, null, members);
            container.RegisterFactory(
                from,
                name,
                (c, t, n) => wrappers.Aggregate(c.Resolve(to, buildName), (built, member) => member.WrapBuilt(this, from, built, injectionMembers)),
                (global::Unity.Lifetime.IFactoryLifetimeManager)lifetime);
            return this;
        }

        public IUnityContainer RegisterInstance(Type t, string name, object instance, LifetimeManager lifetime)
        {
            var unityLifetime = lifetime?.CreateUnityLifetime() ?? new global::Unity.Lifetime.ContainerControlledLifetimeManager();
            container.RegisterInstance(t, name, instance, (global::Unity.Lifetime.IInstanceLifetimeManager)unityLifetime);
            return this;
        }

        /// <summary>
        /// Failures come from the Unity 5 container as its own ResolutionFailedException (namespace
        /// Unity), not the Microsoft.Practices.Unity one that Unity 4 throws.
        /// </summary>
        public object Resolve(Type t, string name) => container.Resolve(t, name);

        /// <summary>
        /// Only the writable public [Dependency] properties of the object's own type are set here,
        /// and t and name are ignored, unlike Unity 4, whose BuildUp runs the build pipeline for t
        /// and name, including injection methods and the injection members registered for them.
        /// </summary>
        public object BuildUp(Type t, object existing, string name)
        {
            foreach (var property in PropertiesWithDependency(existing.GetType()))
            {
                property.Key.SetValue(existing, Resolve(property.Key.PropertyType, property.Value.Name));
            }

            return existing;
        }

        public bool IsRegistered(Type t, string name) => container.IsRegistered(t, name);

        public IUnityContainer AddExtension(UnityContainerExtension extension)
        {
            extensions.Add(extension);
            extension.InitializeExtension(this);
            return this;
        }

        public object Configure(Type configurationInterface) => extensions.FirstOrDefault(configurationInterface.IsInstanceOfType);

        public void Dispose() => container.Dispose();

        /// <summary>
        /// An open generic registration gets no [Dependency] property injection in this stub,
        /// unlike Unity 4, which injects them into the closed types it builds from it.
        /// </summary>
        private static IEnumerable<global::Unity.Injection.InjectionMember> DependencyProperties(Type type) =>
            type.ContainsGenericParameters
                ? Enumerable.Empty<global::Unity.Injection.InjectionMember>()
                : PropertiesWithDependency(type).Select(
                    property => new global::Unity.Injection.InjectionProperty(
                        property.Key.Name,
                        new global::Unity.Injection.ResolvedParameter(property.Key.PropertyType, property.Value.Name)));

        private static IEnumerable<KeyValuePair<PropertyInfo, DependencyAttribute>> PropertiesWithDependency(Type type) =>
            type.GetProperties(BindingFlags.Instance | BindingFlags.Public)
                .Where(property => property.CanWrite)
                .Select(property => new KeyValuePair<PropertyInfo, DependencyAttribute>(property, property.GetCustomAttribute<DependencyAttribute>(true)))
                .Where(pair => pair.Value != null);
    }
}
