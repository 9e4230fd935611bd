/*
 * Enumeration of the states an automatic update check, download and install can be in.
 */
namespace ZentaNor.Client.Common.Infrastructure
{
    public enum AutoUpdateState
    {
        NoNewVersion,
        NewVersionAvailable,
        CheckingNewVersion,
        CheckError,
        Downloading,
        Checking,
        Error,
        NewVersion,
        Skipped,
        Updating
    }
}
