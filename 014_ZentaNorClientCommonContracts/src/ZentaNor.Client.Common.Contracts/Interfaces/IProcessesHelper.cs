using System;
using System.Diagnostics;

namespace ZentaNor.Client.Common.Contracts.Interfaces
{
    /// <summary>
    /// Helper class that helps start processes when they are registered in Windows
    /// </summary>
    public interface IProcessesHelper
    {
        /// <summary>
        /// The only overload that takes both separate arguments and an exitedHandler for observing
        /// process exit.
        /// </summary>
        void StartProcess(ProcessStartInfo startInfo, string arguments, EventHandler exitedHandler);
        void StartProcess(ProcessStartInfo startInfo);

        /// <summary>
        /// Tries to start a process throug windows throught a filename
        /// </summary>
        /// <param name="fileName">process file name</param>
        void StartProcess(string fileName);


        /// <summary>
        /// Adds command-line arguments to the single-string overload.
        /// </summary>
        void StartProcess(string fileName, string arguments);

        string GetCurrentProcessFileName();

        /// <summary>
        /// Gets association program
        /// </summary>
        /// <param name="extension">file extension</param>
        /// <returns>association executable file path</returns>
        string GetExtensionExecutablePath(string extension);
    }
}
