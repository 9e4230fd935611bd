/*
 * Failure information for reporting and retry decisions: a category, a message, and whether a
 * retry is allowed. The setters are private and only the constructor assigns them, so the values
 * cannot change after construction.
 */
using ZentaNor.DocumentImport.Contracts.Enumerations;

namespace ZentaNor.DocumentImport.Contracts.Models
{
    public class ImportFailureDetails
    {
        public ImportFailureDetails(FailureCategory failureCategory, string errorMessage, bool isRetriable)
        {
            FailureCategory = failureCategory;
            ErrorMessage = errorMessage;
            IsRetriable = isRetriable;
        }

        public FailureCategory FailureCategory { get; private set; }

        public string ErrorMessage { get; private set; }

        public bool IsRetriable { get; private set; }
    }
}
