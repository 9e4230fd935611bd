namespace ZentaNor.Client.Common.Contracts.Models
{
    using System.Collections.Generic;

    /// <summary>
    /// Model of Insert Attachment Dialog.
    /// </summary>
    public class InsertAttachmentModel
    {
        /// <summary>
        /// Gets or sets SelectedVersions.
        /// </summary>
        public List<StorageItemVersionInfo> SelectedVersions { get; set; }

        /// <summary>
        /// Gets or sets SelectedAttachments.
        /// </summary>
        public List<StorageItemAttacmentInfo> SelectedAttachments { get; set; }

        /// <summary>
        /// Gets or sets SelectedContainers.
        /// </summary>
        public List<StorageItemInfo> SelectedContainers { get; set; }

        /// <summary>
        /// Gets or sets DocumentsLocation.
        /// </summary>
        public StorageItemInfo DocumentsLocation { get; set; }

        /// <summary>
        /// Gets or sets AreSpecificVersionSelected.
        /// </summary>
        public bool AreSpecificVersionSelected { get; set; }

        /// <summary>
        /// Gets or sets Insert Attachment Dialog Result.
        /// </summary>
        public InsertAttachmentDialogResult Result { get; set; }

        /// <summary>
        /// Gets or sets SecuredLinks.
        /// </summary>
        public List<string> SecuredLinks { get; set; }

        /// <summary>
        /// Gets or sets CabinetId.
        /// </summary>
        public string CabinetId { get; set; }
    }
}
