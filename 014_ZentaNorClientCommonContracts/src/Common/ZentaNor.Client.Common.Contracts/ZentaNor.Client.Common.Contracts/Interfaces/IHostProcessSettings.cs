/*
 * Extends the base settings with a read-write path to the echoing client.
 */
namespace ZentaNor.Client.Common.Contracts.Interfaces;

public interface IHostProcessSettings : IBaseSettings
{
    string EchoingClientPath { get; set; }
}
