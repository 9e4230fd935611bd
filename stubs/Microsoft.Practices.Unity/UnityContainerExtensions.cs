// Stand-in for Unity 4's UnityContainerExtensions (Microsoft.Practices.Unity): the generic and short forms the suite calls.
using System;

namespace Microsoft.Practices.Unity
{
    public static class UnityContainerExtensions
    {
        public static IUnityContainer RegisterType<T>(this IUnityContainer container, params InjectionMember[] injectionMembers) =>
            container.RegisterType(typeof(T), typeof(T), null, null, injectionMembers);

        public static IUnityContainer RegisterType<T>(this IUnityContainer container, LifetimeManager lifetimeManager, params InjectionMember[] injectionMembers) =>
            container.RegisterType(typeof(T), typeof(T), null, lifetimeManager, injectionMembers);

        public static IUnityContainer RegisterType<TFrom, TTo>(this IUnityContainer container, params InjectionMember[] injectionMembers)
            where TTo : TFrom =>
            container.RegisterType(typeof(TFrom), typeof(TTo), null, null, injectionMembers);

        public static IUnityContainer RegisterType<TFrom, TTo>(this IUnityContainer container, LifetimeManager lifetimeManager, params InjectionMember[] injectionMembers)
            where TTo : TFrom =>
            container.RegisterType(typeof(TFrom), typeof(TTo), null, lifetimeManager, injectionMembers);

        public static IUnityContainer RegisterType<TFrom, TTo>(this IUnityContainer container, string name, LifetimeManager lifetimeManager, params InjectionMember[] injectionMembers)
            where TTo : TFrom =>
            container.RegisterType(typeof(TFrom), typeof(TTo), name, lifetimeManager, injectionMembers);

        public static IUnityContainer RegisterType(this IUnityContainer container, Type from, Type to, params InjectionMember[] injectionMembers) =>
            container.RegisterType(from, to, null, null, injectionMembers);

        public static IUnityContainer RegisterType(this IUnityContainer container, Type from, Type to, LifetimeManager lifetimeManager, params InjectionMember[] injectionMembers) =>
            container.RegisterType(from, to, null, lifetimeManager, injectionMembers);

        /// <summary>
        /// Unity registers the instance with a new ContainerControlledLifetimeManager here, but
        /// this stub passes null and leaves the lifetime to the container's RegisterInstance.
        /// </summary>
        public static IUnityContainer RegisterInstance<TInterface>(this IUnityContainer container, TInterface instance) =>
            container.RegisterInstance(typeof(TInterface), null, instance, null);

        public static IUnityContainer RegisterInstance<TInterface>(this IUnityContainer container, TInterface instance, LifetimeManager lifetimeManager) =>
            container.RegisterInstance(typeof(TInterface), null, instance, lifetimeManager);

        /// <summary>
        /// Unity's generic Resolve and BuildUp forms also take resolver overrides, but these do
        /// not.
        /// </summary>
        public static T Resolve<T>(this IUnityContainer container) => (T)container.Resolve(typeof(T), null);

        public static T Resolve<T>(this IUnityContainer container, string name) => (T)container.Resolve(typeof(T), name);

        public static object Resolve(this IUnityContainer container, Type t) => container.Resolve(t, null);

        public static bool IsRegistered<T>(this IUnityContainer container) => container.IsRegistered(typeof(T), null);

        public static T BuildUp<T>(this IUnityContainer container, T existing) => (T)container.BuildUp(typeof(T), existing, null);

        public static object BuildUp(this IUnityContainer container, Type t, object existing) => container.BuildUp(t, existing, null);

        public static IUnityContainer AddNewExtension<TExtension>(this IUnityContainer container)
            where TExtension : UnityContainerExtension =>
            container.AddExtension(container.Resolve<TExtension>());

        public static TConfigurator Configure<TConfigurator>(this IUnityContainer container) =>
            (TConfigurator)container.Configure(typeof(TConfigurator));
    }
}
