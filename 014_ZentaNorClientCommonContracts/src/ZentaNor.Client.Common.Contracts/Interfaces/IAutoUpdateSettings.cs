/*
 * CA1040 is suppressed for this file; the interface adds two update flags to IBaseSettings.
 */
#pragma warning disable CA1040
namespace ZentaNor.Client.Common.Contracts.Interfaces
{
    public interface IAutoUpdateSettings : IBaseSettings
	{
        bool AutoUpdateEnabled { get; set; }
        bool PromptForAutomaticUpdates { get; set; }
	}
}
#pragma warning restore
