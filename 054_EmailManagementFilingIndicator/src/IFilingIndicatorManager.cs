using System.Collections.Generic;
using Microsoft.Office.Interop.Outlook;

namespace ZentaNor.EmailManagement.FilingIndicator
{
    /// <summary>
    /// Contract for updating the Filing Indicator carried on Outlook mail items.
    /// </summary>
    public interface IFilingIndicatorManager
    {
        /// <summary>
        /// Binds the manager to an Outlook application instance.
        /// </summary>
        void Initialize(Application application);

        /// <summary>
        /// Updates the Filing Indicator property on an Outlook mail item.
        /// </summary>
        OperationResult UpdateFilingIndicator(object outlookItem, bool filingIndicatorValue,
            List<string> cabinetIds, bool saveItem, string entryId = null);
    }
}
