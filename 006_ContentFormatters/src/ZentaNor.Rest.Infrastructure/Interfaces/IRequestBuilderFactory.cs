/*
 * Contract that hands out request builders; the shown implementation creates a new one on each
 * call.
 */
namespace ZentaNor.Rest.Infrastructure.Interfaces
{
    public interface IRequestBuilderFactory
    {
        IRequestBuilder Get();
    }
}
