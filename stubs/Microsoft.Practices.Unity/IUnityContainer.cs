// Stand-in for Unity 4's IUnityContainer (Microsoft.Practices.Unity): the members the suite calls.
using System;

namespace Microsoft.Practices.Unity
{
    public interface IUnityContainer : IDisposable
    {
        IUnityContainer RegisterType(Type from, Type to, string name, LifetimeManager lifetimeManager, params InjectionMember[] injectionMembers);

        IUnityContainer RegisterInstance(Type t, string name, object instance, LifetimeManager lifetime);

        /// <summary>
        /// Unlike Unity's, Resolve and BuildUp here take no resolver overrides.
        /// </summary>
        object Resolve(Type t, string name);

        object BuildUp(Type t, object existing, string name);

        bool IsRegistered(Type t, string name);

        IUnityContainer AddExtension(UnityContainerExtension extension);

        object Configure(Type configurationInterface);
    }
}
