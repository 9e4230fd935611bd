/*
 * Three proxy modes numbered 0 to 2; the remaining names are aliases of these values.
 */
namespace ZentaNor.LDService.Common.Enums
{
    public enum ServiceProxyOptions
    {
        NoProxy,
        Automatic,
        Manual,

        NotUseProxy = NoProxy,
        SystemProxy = Automatic,
        UseDefaultProxy = Automatic,
        HttpProxy = Manual,
        ManualProxyConfiguration = Manual,
        UseCustomProxy = Manual
    }
}
