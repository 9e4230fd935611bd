/*
 * Defines a key-value callback delegate and the option value modes.
 */
namespace Mono.Options
{
    public delegate void OptionAction<TKey, TValue>(TKey key, TValue value);

    public enum OptionValueType
    {
        None,
        Optional,
        Required
    }
}
