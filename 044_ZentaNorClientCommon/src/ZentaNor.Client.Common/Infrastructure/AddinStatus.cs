/*
 * Enumerations describing an add-in's state, the action to take on an add-in, and the ways an
 * add-in can be disabled.
 */
namespace ZentaNor.Client.Common.Infrastructure
{
    public enum AddinState
    {
        Enabled,
        Disabled,
        None,
        Disable,
        Enable,
        Skipped
    }

    public enum AddinStateAction
    {
        UpdateInfo,
        Activate,
        Update
    }

    public enum AddinDisabledType
    {
        HardDisable,
        SoftDisable,
        PolicyDisable,
        HKey,
        Policy,
        Registry
    }
}
