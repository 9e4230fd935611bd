/*
 * Cabinet admin rights as bit flags; NonAdmin, zero, means no bits set.
 */
using System;

namespace ZentaNor.Rest.Contracts.Enums.V2
{
    [Flags]
    public enum CabinetAdminType
    {
        NonAdmin = 0,
        FullAdmin = (1 << 0),
        WSMAdmin = (1 << 1)
    }
}
