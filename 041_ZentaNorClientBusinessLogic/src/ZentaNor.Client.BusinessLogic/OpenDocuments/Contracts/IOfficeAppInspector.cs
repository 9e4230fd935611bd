/*
 * Declares a contract for checking whether an application matching a file extension is running.
 */
using System.Runtime.InteropServices.ComTypes;

namespace ZentaNor.Client.BusinessLogic.OpenDocuments
{
    public interface IOfficeAppInspector
    {
        bool IsAccordingApplicationRunning(string fileExtension);
    }
}
