namespace ZentaNor.Client.Common.Contracts.Infrastructure
{
    public enum WorkspacesViewTypes
    {
        SummaryView,
        ListView,
        Details,
        Inbox
    }
}
