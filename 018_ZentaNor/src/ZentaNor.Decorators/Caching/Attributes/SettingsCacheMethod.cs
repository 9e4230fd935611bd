/*
 * Marker attribute for methods that carries no data; overriding methods inherit it.
 */
using System;

namespace ZentaNor.Decorators.Caching.Attributes
{
    [AttributeUsage(AttributeTargets.Method, Inherited = true)]
    public class SettingsCacheMethod : Attribute
    {
    }
}
