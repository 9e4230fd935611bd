/*
 * Decides whether an application able to handle an extension is running by getting the mapped
 * process names and asking the OS for processes with those names.
 */
using System.Diagnostics;
using System.Linq;

namespace ZentaNor.Client.BusinessLogic.OpenDocuments
{
    public class OfficeAppInspector : IOfficeAppInspector
    {
        private readonly IFileExtensionMapper extensionMapper;
        public OfficeAppInspector(IFileExtensionMapper extensionMapper)
        {
            this.extensionMapper = extensionMapper;
        }

        /// <summary>
        /// True if any mapped name has at least one running process. An extension with no mapping
        /// also returns true, so unknown types count as having a running application.
        /// </summary>
        public bool IsAccordingApplicationRunning(string fileExtension)
        {
            var processList = extensionMapper.GetProcessName(fileExtension);
            if (processList.Any())
            {
                return processList.Any(processName => Process.GetProcessesByName(processName).Any());
            }

            return true;
        }
    }
}
