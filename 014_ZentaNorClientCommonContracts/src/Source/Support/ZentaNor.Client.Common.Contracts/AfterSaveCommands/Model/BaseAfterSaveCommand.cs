/*
 * Root of all after-save commands. OnSuccess and OnFail let each command point to follow-up
 * commands, so commands link into a chain or tree.
 */
using System.Runtime.Serialization;

namespace ZentaNor.Client.Common.Contracts.AfterSaveCommands.Model
{
    [DataContract]
    public class BaseAfterSaveCommand
    {
        [DataMember]
        public BaseAfterSaveCommand OnSuccess { get; set; }

        [DataMember]
        public BaseAfterSaveCommand OnFail { get; set; }
    }
}
