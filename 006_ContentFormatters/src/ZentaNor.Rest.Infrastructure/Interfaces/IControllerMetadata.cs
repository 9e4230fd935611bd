/*
 * Contract for the API version and base path a controller's requests use.
 */
using ZentaNor.Rest.Contracts.Enums;

namespace ZentaNor.Rest.Infrastructure.Interfaces
{
    public interface IControllerMetadata
    {
        ApiVersion ApiVersion { get; }

        string BaseUrlPart { get; }
    }
}
