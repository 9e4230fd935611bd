/*
 * Attribute for methods, constructors, classes or an assembly, allowed once per target, carrying
 * two lists of types.
 */
using System;

namespace DecoratorAddin.Attributes
{
    [AttributeUsage(AttributeTargets.Method | AttributeTargets.Constructor | AttributeTargets.Class | AttributeTargets.Assembly)]
    public class IgnoreAttribute : Attribute
    {
        public Type[] TypesToIgnore { get; set; }

        public Type[] IgnoreMethodsFrom { get; set; }
    }
}
