/*
 * Contract that renders a single method argument value as a string.
 */
namespace ZentaNor.Decorators.MethodArgumentTransformation
{
    public interface ITraceMethodArgumentConverter
    {
        string ConvertToString(object value);
    }
}
