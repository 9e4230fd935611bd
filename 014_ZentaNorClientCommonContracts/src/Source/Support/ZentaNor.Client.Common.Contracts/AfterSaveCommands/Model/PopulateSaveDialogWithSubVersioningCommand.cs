/*
 * Sub-versioning counterpart of the save-dialog result command, using DocumentInfo3 and the
 * sub-versioning callback and result types. There is no Initialize method, so callers set each
 * property one by one after construction.
 */
using ZentaNor.Client.COM;
using ZentaNor.Client.COM.Interfaces;
using ZentaNor.Client.COM.Models;
using saveWithSubVersioningCallback_t = ZentaNor.Client.COM.Interfaces.SaveWithSubVersioningResultEventHandler;

namespace ZentaNor.Client.Common.Contracts.AfterSaveCommands.Model
{
    public class PopulateSaveDialogWithSubVersioningCommand : BaseAfterSaveCommand
    {
        public PopulateSaveDialogWithSubVersioningCommand(DocumentInfo3 documentInfo)
        {
            DocumentInfo = documentInfo;
        }

        public ExtensibilityResult Result { get; set; }

        public string OriginalFileName { get; set; }

        public string SavedFileName { get; set; }

        /// <summary>
        /// Get-only, so the DocumentInfo3 passed to the constructor can't be replaced later.
        /// </summary>
        public DocumentInfo3 DocumentInfo { get; }

        public saveWithSubVersioningCallback_t SaveWithSubVersioningCallBack { get; set; }

        public ISaveWithSubVersioningResult SaveWithSubVersioningResult { get; set; }

        public bool RaiseEvent { get; set; }
    }
}
