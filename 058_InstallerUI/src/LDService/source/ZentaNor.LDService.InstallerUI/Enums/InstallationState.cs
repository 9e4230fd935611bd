/*
 * Lists seven installation states; Initializing, listed first, is the default zero value.
 */
namespace ZentaNor.LDService.InstallerUI.Enums
{
    public enum InstallationState
    {
        Initializing,
        Detected,
        Applying,
        Applied,
        Failed,
        Canceling,
        Canceled
    }
}
