// Stand-in for Unity 4's injection members (Microsoft.Practices.Unity): each hands on to the Unity 5 member of the same meaning.
// A member may instead wrap the object that was built (the interceptors of the InterceptionExtension stand-in do).
using System;

namespace Microsoft.Practices.Unity
{
    public abstract class InjectionMember
    {
        protected internal virtual global::Unity.Injection.InjectionMember CreateUnityMember() => null;

        protected internal virtual bool WrapsBuiltObject => false;

        /// <summary>Returns the object handed out for <paramref name="built"/>, registered as <paramref name="registeredType"/> with <paramref name="registrationMembers"/>.</summary>
        protected internal virtual object WrapBuilt(IUnityContainer container, Type registeredType, object built, InjectionMember[] registrationMembers) => built;
    }

    /// <summary>Picks the constructor whose parameters take these values.</summary>
    public class InjectionConstructor : InjectionMember
    {
        private readonly object[] parameterValues;

        public InjectionConstructor(params object[] parameterValues)
        {
            this.parameterValues = parameterValues;
        }

        protected internal override global::Unity.Injection.InjectionMember CreateUnityMember() => new global::Unity.Injection.InjectionConstructor(parameterValues);
    }

    /// <summary>Sets a property to a value after the object is built.</summary>
    public class InjectionProperty : InjectionMember
    {
        private readonly string propertyName;

        private readonly object propertyValue;

        public InjectionProperty(string propertyName, object propertyValue)
        {
            this.propertyName = propertyName;
            this.propertyValue = propertyValue;
        }

        protected internal override global::Unity.Injection.InjectionMember CreateUnityMember() => new global::Unity.Injection.InjectionProperty(propertyName, propertyValue);
    }
}
