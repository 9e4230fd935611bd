/*
 * Reads the show-Outlook-panels setting; the nullable result allows null as a third outcome.
 */
namespace ZentaNor.Client.Common.Contracts.Interfaces
{
    public interface IOutlookPanelsSettingsAdapter
    {
        bool? GetShowOutlookPanels();
    }
}
