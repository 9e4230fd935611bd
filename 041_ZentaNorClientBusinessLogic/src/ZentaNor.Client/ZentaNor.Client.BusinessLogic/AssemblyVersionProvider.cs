/*
 * Reads the product version from the file version resource of the executable that started the
 * process.
 */
using System.Diagnostics;
using System.Reflection;
using ZentaNor.Client.Common.Contracts.Interfaces;

namespace ZentaNor.Client.BusinessLogic
{
    public class AssemblyVersionProvider : IAssemblyVersionProvider
    {
        public string GetAssemblyVersion()
        {
            return FileVersionInfo.GetVersionInfo(Assembly.GetEntryAssembly().Location).ProductVersion;
        }
    }
}
