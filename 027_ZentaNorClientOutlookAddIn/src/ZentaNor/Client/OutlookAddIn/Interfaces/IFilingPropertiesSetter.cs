/*
 * Writes filing properties onto Outlook documents. The filing location is resolved through a map
 * from LocationModel to stored location info, and a filing indicator is set for a list of cabinet
 * ids. The outlookItem parameters are optional and default to null.
 */
using ZentaNor.Client.Common.Contracts.Models;
using ZentaNor.Client.OutlookAddIn.DTO;
using System.Collections.Generic;

namespace ZentaNor.Client.OutlookAddIn.Interfaces
{
	public interface IFilingPropertiesSetter
	{
		void SetFilingProperties(FilingPropertiesData filingPropertiesData);

		void AddFilingLocationToOutlookDocument(IOutlookDocumentForSaving document, LocationModel location, Dictionary<LocationModel, RecentLocationStorageInfo> locationsMapping, object outlookItem = null);

		void UpdateFilingIndicatorForEmail(IOutlookDocumentForSaving outlookDocument, List<string> cabinetIds, bool filingIndicatorValue, object outlookItem = null);

		void AddOutlookItemForFilingPropertiesSettingCollection(FilingPropertiesData filingPropertiesData);
	}
}
