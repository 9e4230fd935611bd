namespace ZentaNor.Client.Common.Infrastructure
{
    public enum AddinState
    {
        Enabled,
        Disabled,
        None
    }

    public enum AddinStateAction
    {
        UpdateInfo,
        Activate
    }

    public enum AddinDisabledType
    {
        HardDisable,
        SoftDisable,
        PolicyDisable,
    }
}
