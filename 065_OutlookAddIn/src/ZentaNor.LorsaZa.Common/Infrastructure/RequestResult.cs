using ZentaNor.LorsaZa.Common.Enums;

namespace ZentaNor.LorsaZa.Common.Infrastructure
{
    /// <summary>
    /// The outcome of a request to the ZentaNor platform, with the data it answered.
    /// </summary>
    public class RequestResult<T>
    {
        public RequestResultStatus Status { get; set; }

        public int StatusCode { get; set; }

        public T Data { get; set; }
    }
}
