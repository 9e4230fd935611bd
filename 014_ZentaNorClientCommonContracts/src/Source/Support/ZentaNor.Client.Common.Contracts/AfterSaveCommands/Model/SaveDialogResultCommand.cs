/*
 * Event command that passes null for both echo info and cached document. It keeps only a dialog
 * result and a file name, and neither is a data member.
 */
using ZentaNor.Client.Common.Contracts.Models;

namespace ZentaNor.Client.Common.Contracts.AfterSaveCommands.Model
{
    public class SaveDialogResultCommand : EventCommandBase
    {
        public SaveDialogResultCommand()
            : base(cachedDoc: null, documentEchoInfo: null)
        {
        }

        public SaveDialogResult SaveDialogDialogResult { get; set; }

        public string FileName { get; set; }
    }
}
