/*
 * Message kinds with alias names, so either spelling, including the lower-case ones, maps to the
 * same value.
 */
namespace ZentaNor.LDService.Dashboard.Helpers
{
    public enum ResultMessageTypeEnum
    {
        Successful = 0,
        Failed = 1,
        Warning = 2,

        Success = Successful,
        success = Successful,
        Failure = Failed,
        Error = Failed,
        error = Failed
    }
}
