/*
 * Whether an access list entry is a group or a user; the StyleCop rule requiring documented
 * enumerators is suppressed.
 */
using System.Diagnostics.CodeAnalysis;

namespace ZentaNor.Client.Presentation.ViewModels.ModifyAccess
{
    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1602:EnumeratorsMustBeDocumented", Justification = "Reviewed.")]
    public enum AccessListItemType
    {
        Group,
        User
    }
}
