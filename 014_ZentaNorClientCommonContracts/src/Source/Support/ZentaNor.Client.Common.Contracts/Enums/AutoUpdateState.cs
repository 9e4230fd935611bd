/*
 * Seven auto-update states, numbered 0 to 6. NoNewVersion is the default.
 */
namespace ZentaNor.Client.Common.Contracts.Enums
{
    public enum AutoUpdateState
    {
        NoNewVersion,
        NewVersionAvailable,
        CheckingNewVersion,
        CheckError,
        Downloading,
        Checking,
        StartIsAvailable
    }
}
