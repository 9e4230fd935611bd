namespace ZentaNor.LDService.Common.Enums
{
    public enum ServiceProxyOptions
    {
        NoProxy,
        Automatic,
        Manual
    }
}
