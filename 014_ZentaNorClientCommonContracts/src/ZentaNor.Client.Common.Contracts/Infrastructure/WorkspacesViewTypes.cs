namespace ZentaNor.Client.Common.Contracts.Infrastructure
{
    public enum WorkspacesViewTypes
    {
        SummaryView,
        ListView,
        Containers,
        Documents
    }
}
