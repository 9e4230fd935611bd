/*
 * Dataless marker allowed only on methods; overriding methods inherit it.
 */
using System;

namespace ZentaNor.Decorators.Contract.Attributes
{
    [AttributeUsage(AttributeTargets.Method, Inherited = true)]
    public class ContentCacheMethod : Attribute
    {
    }
}
