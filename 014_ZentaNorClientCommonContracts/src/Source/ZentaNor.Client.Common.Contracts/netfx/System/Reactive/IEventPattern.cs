/*
 * Pairs a sender with event arguments; the covariant TEvent lets a pattern widen to a base event
 * type.
 */
namespace ZentaNor.Client.Common.Contracts.netfx.System.Reactive
{
    public interface IEventPattern<out TEvent>
    {
        TEvent EventArgs { get; }
        object Sender { get; }
    }
}
