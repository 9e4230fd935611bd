namespace ZentaNor.Client.Common.Contracts.Enums
{
    public enum AddinStateAction
    {
        UpdateInfo,
        Activate,
        GetState,
        SetState
    }
}
