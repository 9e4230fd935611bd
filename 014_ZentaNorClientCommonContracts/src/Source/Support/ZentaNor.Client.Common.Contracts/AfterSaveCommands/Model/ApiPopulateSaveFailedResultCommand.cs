/*
 * Puts the API save-result data in an after-save command. Unlike the check-in command, it derives
 * straight from BaseAfterSaveCommand and has no echo info or data contract attributes.
 */
using ZentaNor.Client.Common.Contracts.Models;

namespace ZentaNor.Client.Common.Contracts.AfterSaveCommands.Model
{
    public class ApiPopulateSaveFailedResultCommand: BaseAfterSaveCommand
    {
        public ApiPopulateSaveFailedResultCommand(PopulateApiSaveResultData populateApiSaveResultData)
        {
            PopulateApiSaveResultData = populateApiSaveResultData;
        }

        public PopulateApiSaveResultData PopulateApiSaveResultData { get; set; }
    }
}
