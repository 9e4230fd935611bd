/*
 * Base settings holding the selected host and whether internal hosts are shown.
 */
namespace ZentaNor.Client.Common.Contracts.Interfaces;

public interface IHostSettings : IBaseSettings
{
    string Host { get; set; }
    bool ShowInternalHosts { get; set; }
}
