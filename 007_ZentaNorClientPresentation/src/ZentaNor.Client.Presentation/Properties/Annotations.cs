using System;

namespace ZentaNor.Client.Presentation.Annotations
{
    /// <summary>
    /// Indicates that the marked symbol is used implicitly (e.g. a view model that the container creates), so it is not
    /// reported as unused.
    /// </summary>
    [AttributeUsage(AttributeTargets.All, AllowMultiple = false, Inherited = true)]
    public sealed class UsedImplicitlyAttribute : Attribute
    {
    }
}
