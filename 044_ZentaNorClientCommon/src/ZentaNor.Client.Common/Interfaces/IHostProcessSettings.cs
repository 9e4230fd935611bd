/*
 * Settings contract adding a read-write echoing client path to IBaseSettings.
 */
namespace ZentaNor.Client.Common.Interfaces
{
    public interface IHostProcessSettings : IBaseSettings
    {
        string EchoingClientPath { get; set; }
    }
}
