/*
 * Dataless marker attribute; with no AttributeUsage, any target accepts it.
 */
using System;

namespace ZentaNor.Decorators.Contract.Attributes
{
    public class BypassOfflineMode: Attribute
    {

    }
}
