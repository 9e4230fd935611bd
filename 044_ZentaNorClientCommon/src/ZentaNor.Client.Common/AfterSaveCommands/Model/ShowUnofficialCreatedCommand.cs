/*
 * Command holding a file name that is set once through its only constructor and then exposed
 * read-only.
 */
using System.Runtime.Serialization;

namespace ZentaNor.Client.Common.AfterSaveCommands.Model
{
    [DataContract]
    public class ShowUnofficialCreatedCommand : BaseAfterSaveCommand
    {
        public ShowUnofficialCreatedCommand(string fileName)
        {
            FileName = fileName;
        }
        [DataMember]
        public string FileName { get; private set; }
    }
}
