/*
 * Three check-in outcomes; None is 0 and is the default value.
 */
namespace ZentaNor.Client.Common.Models
{
    public enum CheckinResult
    {
        None,
        Checkin,
        Release
    }
}
