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

    /// <summary>
    /// Indicates that a method does not make any observable state changes.
    /// </summary>
    [AttributeUsage(AttributeTargets.Method, AllowMultiple = false, Inherited = true)]
    public sealed class PureAttribute : Attribute
    {
    }

    /// <summary>
    /// Indicates that the items of a collection, or the result of a task, can be null.
    /// </summary>
    [AttributeUsage(AttributeTargets.Method | AttributeTargets.Property |
                    AttributeTargets.Field | AttributeTargets.Parameter |
                    AttributeTargets.Delegate,
        AllowMultiple = false,
        Inherited = true)]
    public sealed class ItemCanBeNullAttribute : Attribute
    {
    }
}
