namespace ZentaNor.Client.Common.Contracts.Enums
{
    public enum OverwriteConfirmationResult
    {
        New,
        Replace,
        Cancel,
        NewForceFoldering,
        DoNotOverwrite,
        SaveAsNew,
        Undefined
    }
}
