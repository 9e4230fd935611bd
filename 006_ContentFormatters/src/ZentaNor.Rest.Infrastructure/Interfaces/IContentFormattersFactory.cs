/*
 * Contract that hands out a content formatter of a requested type.
 */
namespace ZentaNor.Rest.Infrastructure.Interfaces
{
    public interface IContentFormattersFactory
    {
        T GetSpecific<T>() where T : IContentFormatter, new();
    }
}
