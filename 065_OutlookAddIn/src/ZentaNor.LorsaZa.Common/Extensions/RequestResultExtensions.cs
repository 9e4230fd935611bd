using ZentaNor.LorsaZa.Common.Enums;
using ZentaNor.LorsaZa.Common.Infrastructure;

namespace ZentaNor.LorsaZa.Common.Extensions
{
    public static class RequestResultExtensions
    {
        /// <summary>
        /// Wraps data that was obtained into a successful request result.
        /// </summary>
        public static RequestResult<T> ToRequestResult<T>(this T data)
        {
            return new RequestResult<T>
            {
                Status = RequestResultStatus.Success,
                StatusCode = 200,
                Data = data
            };
        }
    }
}
