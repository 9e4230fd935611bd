using System;

namespace ZentaNor.Rest.Contracts.Enums.V2
{
    [Flags]
    public enum Membership
    {
        IncludeUserInformation = (1 << 0),
        IncludeRepositoryInformation = (1 << 1),
        IncludeCabinetInformation = (1 << 2),
        IncludeGroupsInformation = (1 << 3),
        IncludeAnalyticsConfigurationForEachRepository = (1 << 4),
        IncludeThreadConfigurationForEachRepository = (1 << 5)
    }
}
