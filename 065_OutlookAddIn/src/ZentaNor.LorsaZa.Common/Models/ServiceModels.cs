// The data that the add-in and the LorsaZa application exchange through the LorsaZa communication service. The add-in and
// the service hand them on as they are; only the members that they read or set are declared.
namespace ZentaNor.LorsaZa.Common.Models
{
    public class FilingLocation { }

    public class SelectionResult { }

    public class PredictedSearchData { }

    public class FilingLocationsRequest { }

    public class FilingLocationsResponse { }

    public class MessageByLocationsRequest { }

    public class MessageByLocationsResponse { }

    public class QuickSearchLocationsRequest { }

    public class FileItemResult { }

    public class FullPathRequest { }

    public class FilterConfiguration { }

    public class LocationInfoResponse { }

    public class PinRequest { }

    public class CachedWorkspacesInfo { }

    public class Cabinet
    {
        public string Id { get; set; }
    }
}

namespace ZentaNor.LorsaZa.Common.Models.ConversationFiling
{
    public class ConversationInfoRequest { }

    public class ConversationInfoResponseList { }

    public class FilingExclusionRequest { }
}

namespace ZentaNor.LorsaZa.Common.Models.DbCollections
{
    using System;

    public class FilingData { }

    public class FilingDataHistory { }

    public class EmailExtract { }

    public class ConversationFilingExclusionSendingItemData { }

    /// <summary>
    /// The state of an Outlook item (subject, location, body, recipients, attachments) as it was last saved, by item data id.
    /// </summary>
    public class OutlookItemState
    {
        public Guid Id { get; set; }

        public string State { get; set; }

        public bool IsInspectorItem { get; set; }

        public DateTime TimeStampUtc { get; set; }
    }
}
