using System;

namespace ZentaNor.LDService.Common.Annotations
{
    /// <summary>
    /// Indicates that a parameter, field or method return value can be null.
    /// </summary>
    [AttributeUsage(AttributeTargets.Method | AttributeTargets.Property |
                    AttributeTargets.Field | AttributeTargets.Parameter |
                    AttributeTargets.Delegate,
        AllowMultiple = false,
        Inherited = true)]
    public sealed class CanBeNullAttribute : Attribute
    {
    }

    /// <summary>
    /// Indicates that a parameter, field or method return value can not be null.
    /// </summary>
    [AttributeUsage(AttributeTargets.Method | AttributeTargets.Property |
                    AttributeTargets.Field | AttributeTargets.Parameter |
                    AttributeTargets.Delegate,
        AllowMultiple = false,
        Inherited = true)]
    public sealed class NotNullAttribute : Attribute
    {
    }

    /// <summary>
    /// Indicates that a parameter, field or method return value can not be null or whitespace.
    /// </summary>
    [AttributeUsage(AttributeTargets.Method | AttributeTargets.Property |
                    AttributeTargets.Field | AttributeTargets.Parameter |
                    AttributeTargets.Delegate,
        AllowMultiple = false,
        Inherited = true)]
    public sealed class NotNullOrWhiteSpaceAttribute : Attribute
    {
    }
}
