/*
 * Settings contract that exposes a read-only security templates visibility flag.
 */
namespace ZentaNor.Client.Common.Contracts.Interfaces
{
    public interface ISaveAsDialogVisualSettings : IBaseSettings
    {
        bool SecurityTemplatesVisibilitySetting { get; }
    }
}
