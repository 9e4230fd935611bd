using ZentaNor.Client.Common.Infrastructure;
using System.Runtime.Serialization;

namespace ZentaNor.Client.Common.Models
{
    [DataContract]
    public class NavigationSettings
    {
        /// <summary>
        /// These defaults apply only when the object is created with new. DataContractSerializer
        /// skips constructors, so members missing from stored data come back as the enum's zero
        /// value instead.
        /// </summary>
        public NavigationSettings()
        {
            WEPPOpenNavigation = LocationNavigationSettings.RecentDocuments;
            WEPPSaveNavigation = LocationNavigationSettings.RecentLocations;
            OutlookAttachNavigation = LocationNavigationSettings.RecentDocuments;
            // Outlook save and send-and-file start at the suggested location, while open and
            // attach start from recent documents. WorkspacesNavigationCabinet gets no default and
            // stays null.
            OutlookSaveNavigation = LocationNavigationSettings.SuggestedLocation;
            OutlookSendAndFileNavigation = LocationNavigationSettings.SuggestedLocation;
            WorkspacesDefaultView = WorkspacesViewTypes.SummaryView;
        }

        /// <summary>
        /// Gets or sets WEPP Open navigation setting
        /// </summary>
        [DataMember]
        public LocationNavigationSettings WEPPOpenNavigation { get; set; }

        /// <summary>
        /// Gets or sets WEPP Save navigation setting
        /// </summary>
        [DataMember]
        public LocationNavigationSettings WEPPSaveNavigation { get; set; }

        /// <summary>
        /// Gets or sets Outlook Attach navigation setting
        /// </summary>
        [DataMember]
        public LocationNavigationSettings OutlookAttachNavigation { get; set; }

        /// <summary>
        /// Gets or sets Outlook Save navigation setting
        /// </summary>
        [DataMember]
        public LocationNavigationSettings OutlookSaveNavigation { get; set; }

        /// <summary>
        /// Gets or sets Outlook Send and File navigation setting
        /// </summary>
        [DataMember]
        public LocationNavigationSettings OutlookSendAndFileNavigation { get; set; }

        /// <summary>
        /// Gets or sets the workspaces navigation cabinet option
        /// </summary>
        [DataMember]
        public string WorkspacesNavigationCabinet { get; set; }

        /// <summary>
        /// Gets or sets the workspaces navigation views option
        /// </summary>
        [DataMember]
        public WorkspacesViewTypes WorkspacesDefaultView { get; set; }
    }
}
