/*
 * Settings contract adding auto-update flags to the base settings.
 */
namespace ZentaNor.Client.Common.Interfaces
{
    public interface IAutoUpdateSettings : IBaseSettings
    {
        bool AutoUpdateEnabled { get; set; }

        bool PromptForAutomaticUpdates { get; set; }
    }
}
