/*
 * Message that reports through a single flag whether a copy-path step succeeded.
 */
using ZentaNor.DocumentImport.Contracts;

namespace ZentaNor.Client.Common.Contracts.Models.Messages.DocumentImport
{
    public class CopyPathResultMessage 
    {
        public bool IsSuccessful { get; set; }
    }
}
