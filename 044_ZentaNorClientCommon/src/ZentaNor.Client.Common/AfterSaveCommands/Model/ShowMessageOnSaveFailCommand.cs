/*
 * Command carrying the status model to show when saving fails. Because the setter is private, the
 * model can only be set through the single constructor.
 */
using System.Runtime.Serialization;

using ZentaNor.Client.Common.Models;

namespace ZentaNor.Client.Common.AfterSaveCommands.Model
{
    [DataContract]
    public class ShowMessageOnSaveFailCommand : BaseAfterSaveCommand
    {
        public ShowMessageOnSaveFailCommand(NotifyStatusModel model)
        {
            StatusModel = model;
        }

        [DataMember]
        public NotifyStatusModel StatusModel { get; private set; }
    }
}
