// Stand-in for Unity 4's lifetime managers (Microsoft.Practices.Unity): each hands on to the Unity 5 manager of the same meaning.
namespace Microsoft.Practices.Unity
{
    public abstract class LifetimeManager
    {
        internal abstract global::Unity.Lifetime.LifetimeManager CreateUnityLifetime();
    }

    /// <summary>One instance for the container (a singleton).</summary>
    public class ContainerControlledLifetimeManager : LifetimeManager
    {
        internal override global::Unity.Lifetime.LifetimeManager CreateUnityLifetime() => new global::Unity.Lifetime.ContainerControlledLifetimeManager();
    }

    /// <summary>One instance for each call of Resolve, shared by the objects built in it.</summary>
    public class PerResolveLifetimeManager : LifetimeManager
    {
        internal override global::Unity.Lifetime.LifetimeManager CreateUnityLifetime() => new global::Unity.Lifetime.PerResolveLifetimeManager();
    }
}
