/*
 * Supplies the configured ProcessInfoCollection held under InjectProcesses.
 */
using ZentaNor.Client.Common.Contracts.Models;

namespace ZentaNor.Client.Extensibility
{
    public interface IProcessesSettings
    {
        ProcessInfoCollection InjectProcesses { get; }
    }
}
