/*
 * Bit flags, one per bit from 0 to 13, selecting what membership data to return: the Include
 * options sit on bits 0 to 5 and the item kinds on bits 6 to 13, and no member is zero.
 */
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
        IncludeThreadConfigurationForEachRepository = (1 << 5),
        Cabinets = (1 << 6),
        Documents = (1 << 7),
        Folders = (1 << 8),
        Groups = (1 << 9),
        Repositories = (1 << 10),
        SmartGroups = (1 << 11),
        UserInfo = (1 << 12),
        UserInfo_Groups = (1 << 13)
    }
}
