/*
 * Offers four StartProcess overloads, from a bare file name up to a ProcessStartInfo with
 * arguments and an exit handler, plus the current process's file name.
 */
using System.Diagnostics;

namespace ZentaNor.Client.Common.Interfaces
{
    public interface IProcessesHelper
    {
        void StartProcess(ProcessStartInfo startInfo, string arguments, System.EventHandler exitedHandler);
        void StartProcess(ProcessStartInfo startInfo);
        void StartProcess(string fileName);
        void StartProcess(string fileName, string arguments);
        string GetCurrentProcessFileName();
    }
}
