/*
 * Repository admin rights as bit flags on bits 0 to 6; NonAdmin is zero, so HasFlag(NonAdmin) is
 * always true.
 */
using System;

namespace ZentaNor.Rest.Contracts.Enums.V2
{
    [Flags]
    public enum RepositoryAdminType
    {
        NonAdmin = 0,
        FullAdmin = (1 << 0),
        LookupAdmin = (1 << 1),
        MembershipAdmin = (1 << 2),
        CabCreateAdmin = (1 << 3),
        DeviceAdmin = (1 << 4),
        WSMAdmin = (1 << 5),
        DataTablesAdmin = (1 << 6)
    }
}
