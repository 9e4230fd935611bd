/*
 * Sends the boolean given to the constructor as the download request parameter.
 */
using ZentaNor.Rest.Infrastructure.RequestParameters;

namespace ZentaNor.Rest.V1.Parameters
{
    public class DownloadParameter : RequestParameter<bool>
    {
        public DownloadParameter(bool value) : base("download", value)
        {
        }
    }
}
