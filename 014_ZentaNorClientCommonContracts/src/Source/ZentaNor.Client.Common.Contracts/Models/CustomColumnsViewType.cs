namespace ZentaNor.Client.Common.Contracts.Models
{
    public enum CustomColumnsViewType
    {
        DocumentsView,
        EmailsAndDocumentsView,
        Default,
        Tree
    }
}
