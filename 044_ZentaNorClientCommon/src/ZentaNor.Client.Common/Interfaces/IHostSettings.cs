/*
 * Settings contract adding a read-write Host string to IBaseSettings.
 */
namespace ZentaNor.Client.Common.Interfaces
{
    public interface IHostSettings : IBaseSettings
    {
        string Host { get; set; }
    }
}
