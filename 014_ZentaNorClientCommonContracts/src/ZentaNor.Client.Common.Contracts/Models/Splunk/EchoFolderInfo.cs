/*
 * Holds a count of files, stored as a string.
 */
namespace ZentaNor.Client.Common.Contracts.Models.Splunk
{
    public class EchoFolderInfo
    {
        public string AmountOfFiles { get; set; }
    }
}
