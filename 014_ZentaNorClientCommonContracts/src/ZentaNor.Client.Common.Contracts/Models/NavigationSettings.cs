namespace ZentaNor.Client.Common.Contracts.Models
{
    using System.Runtime.Serialization;
    using ZentaNor.Client.Common.Contracts.Enums;
    using ZentaNor.Client.Common.Contracts.Infrastructure;

    /// <summary>
    /// Contains Navigation Settings.
    /// </summary>
    [DataContract]
    public class NavigationSettings
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="NavigationSettings"/> class.
        /// </summary>
        public NavigationSettings()
        {
            // These defaults apply only when the constructor runs. DataContractSerializer skips
            // constructors, so a member missing from the payload deserializes to the enum's zero
            // value, not to the default set here.
            this.WEPPOpenNavigation = LocationNavigationSettings.RecentDocuments;
            this.WEPPSaveNavigation = LocationNavigationSettings.RecentLocations;
            this.OutlookAttachNavigation = LocationNavigationSettings.RecentDocuments;
            // Outlook save and send-and-file start on the suggested location, while Office open
            // and save start on recent documents and recent locations.
            this.OutlookSaveNavigation = LocationNavigationSettings.SuggestedLocation;
            this.OutlookSendAndFileNavigation = LocationNavigationSettings.SuggestedLocation;
            // WorkspacesNavigationCabinet gets no default and stays null until set.
            this.WorkspacesDefaultView = WorkspacesViewTypes.SummaryView;
        }

        /// <summary>
        /// Gets or sets WEPPOpenNavigation.
        /// </summary>
        [DataMember]
        public LocationNavigationSettings WEPPOpenNavigation { get; set; }

        /// <summary>
        /// Gets or sets WEPPSaveNavigation.
        /// </summary>
        [DataMember]
        public LocationNavigationSettings WEPPSaveNavigation { get; set; }

        /// <summary>
        /// Gets or sets OutlookAttachNavigation.
        /// </summary>
        [DataMember]
        public LocationNavigationSettings OutlookAttachNavigation { get; set; }

        /// <summary>
        /// Gets or sets OutlookSaveNavigation.
        /// </summary>
        [DataMember]
        public LocationNavigationSettings OutlookSaveNavigation { get; set; }

        /// <summary>
        /// Gets or sets OutlookSendAndFileNavigation.
        /// </summary>
        [DataMember]
        public LocationNavigationSettings OutlookSendAndFileNavigation { get; set; }

        /// <summary>
        /// Gets or sets WorkspacesNavigationCabinet.
        /// </summary>
        [DataMember]
        public string WorkspacesNavigationCabinet { get; set; }

        /// <summary>
        /// Gets or sets the Workspaces view.
        /// </summary>
        [DataMember]
        public WorkspacesViewTypes WorkspacesDefaultView { get; set; }
    }
}
