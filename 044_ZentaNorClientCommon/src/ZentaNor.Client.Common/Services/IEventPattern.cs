/*
 * Covariant sender-and-arguments pair declared in System.Reactive, so a pattern of a derived event
 * type also serves as one of its base type.
 */
using System;

namespace System.Reactive
{
    public interface IEventPattern<out TEvent>
    {
        TEvent EventArgs { get; }

        object Sender { get; }
    }
}
