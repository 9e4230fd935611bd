using System.Collections.Generic;
using System.Windows;
using ZentaNor.Client.Common.Contracts.Models;
using ZentaNor.Client.Presentation.ViewModels.ItemContent.Navigation;

namespace ZentaNor.Client.Presentation.Infrastructure
{
    /// <summary>
    /// Outlook items (messages, or an attachment as a file) dropped on a location of the navigation tree, for the Outlook
    /// add-in to file there.
    /// </summary>
    public class OutlookDropToLocationInfo
    {
        /// <summary>The clipboard format of messages dragged from Outlook's list.</summary>
        public const string OutlookMessagesFormat = "RenPrivateMessages";

        /// <summary>The clipboard format of files (attachments) dragged out of Outlook.</summary>
        public const string FileGroupDescriptorFormat = "FileGroupDescriptorW";

        public OutlookDropToLocationInfo(object locationViewModel, IDataObject dropData)
        {
            LocationViewModel = locationViewModel as ItemViewModel;
            DropData = dropData;
            Location = LocationViewModel?.Model;
            TreeViewPath = LocationViewModel?.GetTreeNavigationPath();
            IsMessagesDropObject = dropData?.GetDataPresent(OutlookMessagesFormat) == true;
        }

        public ItemViewModel LocationViewModel { get; }

        public StorageItemInfo Location { get; }

        public IDataObject DropData { get; }

        /// <summary>Gets whether Outlook messages were dropped (else an attachment).</summary>
        public bool IsMessagesDropObject { get; }

        /// <summary>Gets or sets the location's path on the server (filled in by the add-in).</summary>
        public string Path { get; set; }

        public List<string> TreeViewPath { get; }

        /// <summary>Tells whether the dragged data is Outlook messages or a file dragged out of Outlook.</summary>
        public static bool VerifieOutlookObjectCanBeDropped(IDataObject dataObject)
        {
            return dataObject != null && (dataObject.GetDataPresent(OutlookMessagesFormat) || dataObject.GetDataPresent(FileGroupDescriptorFormat));
        }
    }
}
