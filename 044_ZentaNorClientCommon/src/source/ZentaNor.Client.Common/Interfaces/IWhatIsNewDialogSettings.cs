/*
 * Settings contract that adds one readable and writable flag to the base settings.
 */
namespace ZentaNor.Client.Common.Interfaces
{
    public interface IWhatIsNewDialogSettings : IBaseSettings
    {
        bool ShowWhatIsNew { get; set; }
    }
}
