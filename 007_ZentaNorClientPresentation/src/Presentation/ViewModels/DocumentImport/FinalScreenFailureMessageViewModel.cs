/*
 * Turns an import failure category and a failed item count into a localized message for the final
 * import screen. Initialize must be called before the properties are read. It stores the category,
 * flags every category except Canceled as an error, and fills the category's resource format
 * string with the count.
 */
using ZentaNor.Client.Presentation.Properties;
using ZentaNor.DocumentImport.Contracts.Enumerations;

namespace ZentaNor.Client.Presentation.ViewModels.DocumentImport
{
    public class FinalScreenFailureMessageViewModel : ViewModelReactiveObject
    {
        /// <summary>
        /// Indicates whether the message describes error or warning
        /// </summary>
        public bool IsErrorMessage { get; private set; }

        public string MessageText { get; private set; }

        public FailureCategory FailureCategory { get; private set; }

        #region Public Functions

        public void Initialize(FailureCategory failureCategory, int failedItemsCount)
        {
            FailureCategory = failureCategory;
            // Canceled is the only category reported as a warning. Every other category, including
            // unlisted ones, counts as an error.
            IsErrorMessage = failureCategory != FailureCategory.Canceled;
            MessageText = GetErrorMessage(failureCategory, failedItemsCount);
        }

        #endregion

        #region Private Functions

        private string GetErrorMessage(FailureCategory failureCategory, int failedItemsCount)
        {
            // Each listed category has its own format string, and InvalidMatterCode uses the
            // metadata message format. For example, InvalidItem with a count of 3 fills that
            // format with 3.
            switch (failureCategory)
            {
                case FailureCategory.ParentFolderFailedToCreate:
                    return string.Format(Resources.ImportFinalScreenParentFolderFailedToCreateCategoryMessageFormat,
                                         failedItemsCount);
                case FailureCategory.InvalidItem:
                    return string.Format(Resources.ImportFinalScreenInvalidItemCategoryMessageFormat,
                                         failedItemsCount);
                case FailureCategory.Canceled:
                    return string.Format(Resources.ImportFinalScreenCanceledCategoryMessageFormat, failedItemsCount);
                case FailureCategory.InvalidMatterCode:
                    return string.Format(Resources.ImportFinalScreenInvalidMetadataCategoryMessageFormat,
                                         failedItemsCount);
                case FailureCategory.InvalidProfileAttributes:
                    return string.Format(Resources.ImportFinalScreenInvalidProfileAttributesCategoryMessageFormat,
                                         failedItemsCount);
                case FailureCategory.RetriesExhausted:
                    return string.Format(Resources.ImportFinalScreenRetriesExhaustedCategoryMessageFormat,
                                         failedItemsCount);
                default:
                    // Any category not listed above falls back to the generic error message, still
                    // with the count as its only argument.
                    return string.Format(Resources.ImportFinalScreenGenericErrorCategoryMessageFormat,
                                         failedItemsCount);
            }
        }

        #endregion
    }
}
