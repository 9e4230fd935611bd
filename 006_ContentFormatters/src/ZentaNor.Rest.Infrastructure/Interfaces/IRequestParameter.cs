/*
 * Contracts for a named request value, its text form, whether that text is already URL encoded,
 * and a typed view.
 */
namespace ZentaNor.Rest.Infrastructure.Interfaces
{
    public interface IRequestParameter
    {
        string Name { get; }

        string StringValue { get; }

        bool IsEncoded { get; }
    }

    public interface IRequestParameter<out T> : IRequestParameter
    {
        T Value { get; }
    }
}
