namespace ZentaNor.Client.Common.Contracts.Enums
{
    public enum AddinDisabledType
    {
        HardDisable,
        SoftDisable,
        PolicyDisable,
        ByPolicy,
        Hard,
        Soft
    }
}
