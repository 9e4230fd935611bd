/*
 * Holds a save-dialog outcome for a DocumentInfo that is fixed at construction. The outcome comes
 * with the callback and the result object it is reported through. The class has no data contract
 * attributes, so it stays a runtime-only command.
 */
using ZentaNor.Client.COM;
using ZentaNor.Client.COM.Interfaces;
using ZentaNor.Client.COM.Models;
using saveCallback_t = ZentaNor.Client.COM.Interfaces.SaveResultEventHandler;

namespace ZentaNor.Client.Common.Contracts.AfterSaveCommands.Model
{
    public class PopulateSaveDialogResultCommand : BaseAfterSaveCommand
    {
        public PopulateSaveDialogResultCommand(DocumentInfo documentInfo)
        {
            DocumentInfo = documentInfo;
        }

        public ExtensibilityResult Result { get; set; }

        public string OriginalFileName { get; set; }

        public string SavedFileName { get; set; }

        public DocumentInfo DocumentInfo { get; }

        public saveCallback_t SaveDialogCallBack { get; set; }

        public ISaveResult SaveDialogResult { get; set; }

        public bool RaiseEvent { get; set; }

        /// <summary>
        /// Fills all six settable properties in one call after construction, because the
        /// constructor sets only DocumentInfo. Nothing is checked, so null arguments are stored as
        /// given.
        /// </summary>
        public void Initialize(ExtensibilityResult result, string originalFileName, string savedFileName, bool raiseEvent, saveCallback_t saveDialogCallBack, ISaveResult saveDialogResult)
        {
            RaiseEvent = raiseEvent;
            Result = result;
            OriginalFileName = originalFileName;
            SavedFileName = savedFileName;
            SaveDialogCallBack = saveDialogCallBack;
            SaveDialogResult = saveDialogResult;
        }
    }
}
