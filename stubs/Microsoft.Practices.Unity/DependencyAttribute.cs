// Stand-in for Unity 4's DependencyAttribute (Microsoft.Practices.Unity): the property is resolved from the container when the
// object is built or built up.
using System;

namespace Microsoft.Practices.Unity
{
    [AttributeUsage(AttributeTargets.Property | AttributeTargets.Parameter)]
    public sealed class DependencyAttribute : Attribute
    {
        public DependencyAttribute()
        {
        }

        public DependencyAttribute(string name)
        {
            Name = name;
        }

        public string Name { get; }
    }
}
