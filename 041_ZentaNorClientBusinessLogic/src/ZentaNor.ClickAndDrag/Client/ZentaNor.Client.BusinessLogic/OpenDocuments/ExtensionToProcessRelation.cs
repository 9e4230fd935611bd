/*
 * Pairs a file extension, written without a dot, with a process name; both are fixed once
 * constructed.
 */
namespace ZentaNor.Client.BusinessLogic.OpenDocuments
{
    public class ExtensionToProcessRelation
    {
        public ExtensionToProcessRelation(string extension, string processName)
        {
            Extension = extension;
            ProcessName = processName;           
        }

        public string Extension { get; private set; }
        public string ProcessName { get; private set; }
    }
}
