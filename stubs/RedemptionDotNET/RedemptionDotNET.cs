// Stand-in for RedemptionDotNET, a .NET wrapper library around Redemption: part 055 imports its namespaces and uses none of
// their types, so only the namespaces are here.
namespace RedemptionDotNET.RedemptionDotNETEx
{
    internal static class NamespaceOfTheWrapper { }
}

namespace RedemptionDotNET.RedemptionDotNETEx.Wrappers
{
    internal static class NamespaceOfTheWrappers { }
}
