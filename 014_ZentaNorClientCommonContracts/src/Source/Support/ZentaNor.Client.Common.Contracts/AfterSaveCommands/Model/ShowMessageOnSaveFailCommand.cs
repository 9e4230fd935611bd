/*
 * Carries a status model that is set once through the constructor and hidden behind a private
 * setter. It also carries an optional parent window handle for the message.
 */
using System.Runtime.Serialization;
using ZentaNor.Client.Common.Contracts.Models;

namespace ZentaNor.Client.Common.Contracts.AfterSaveCommands.Model
{
    [DataContract]
    public class ShowMessageOnSaveFailCommand: BaseAfterSaveCommand
    {
        public ShowMessageOnSaveFailCommand(NotifyStatusModel model)
        {
            StatusModel = model;
        }

        [DataMember]
        public NotifyStatusModel StatusModel { get; private set; }

        /// <summary>
        /// Null when no parent window is given. nint is a native-sized integer, matching the width
        /// of a window handle.
        /// </summary>
        [DataMember]
        public nint? ParentWindowHandle { get; set; }
    }
}
