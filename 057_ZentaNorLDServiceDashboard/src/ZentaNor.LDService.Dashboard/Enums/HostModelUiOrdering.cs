/*
 * Sets the display order of hosts: lower values sort first. VAULT, at zero, is also where
 * unparsable host names land.
 */
namespace ZentaNor.LDService.Dashboard.Enums
{
    public enum HostModelsUiOrdering
    {
        VAULT = 0,
        EU,
        AU,
        DE,
        GOV,
        DUCOT,
        PREVIEW
    }
}
