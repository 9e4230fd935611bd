// Stands in for the attribute of the Lazy.Fody weaver. The weaver, a build tool, is not rebuilt: it would add to the class
// a static Lazy<T> field named after the type, made by the factory method; nothing here weaves, so the attribute only marks.
using System;

namespace Lazy
{
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class LazyAttribute : Attribute
    {
        public LazyAttribute(Type type, Type factoryType, string factoryMethodName)
        {
        }
    }
}
