// Stand-in for ND.Telemetry.Logging, the maker's telemetry logging library, which the first commit does not hold: part 055
// imports its ND.Telemetry.Logging.Interfaces namespace and uses none of its types, so only the namespace is here.
namespace ND.Telemetry.Logging.Interfaces
{
    internal static class NamespaceOfTheInterfaces { }
}
