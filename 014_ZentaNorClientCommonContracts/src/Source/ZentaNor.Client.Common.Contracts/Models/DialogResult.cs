namespace ZentaNor.Client.Common.Contracts.Models
{
    public enum DialogResult
    {
        ItemSelected,
        OpenLocalFileDialog,
        GotoWebApplication,
        AdvancedSearch,
        ReadOnly,
        Print,
        OpenAsNewVersion
    }
}
