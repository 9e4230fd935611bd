using System.Runtime.Serialization;

namespace ZentaNor.Client.Common.Contracts.Models.Splunk
{
    /// <summary>
    /// DataContractSerializer writes enum members by name. Renaming a member changes the serialized
    /// form and breaks reading values stored under the old name.
    /// </summary>
    [DataContract]
    public enum DocumentOpeningType
    {
        /// <summary>
        /// There is no local copy of the frozen version, so we must download (and unzip) it now.
        /// </summary>
        [EnumMember]
        OpeningWithDownload,

        /// <summary>
        /// There is an outdated local copy of this frozen version, and the user has elected to replace it with an unzipped version of the downloaded file.
        /// </summary>
        [EnumMember]
        OpeningWithDownloadBecauseOfOutdatedLocalCopy,

        /// <summary>
        /// There is a local copy of this frozen version of the document, so we can open it directly without downloading and without updating the local copy.
        /// </summary>
        [EnumMember]
        OpeningLocalDocument,
    }

    /// <summary>
    /// Same name-based serialization as DocumentOpeningType.
    /// </summary>
    [DataContract]
    public enum DocumentOperationType
    {
        [EnumMember]
        DocumentOpening
    }

    /// <summary>
    /// Members are written by name, so renaming one changes the data sent.
    /// </summary>
    [DataContract]
    public enum ObtainProcessInitializedPlace
    {
        [EnumMember]
        OpenDialog,
        [EnumMember]
        CompareDialog,
        [EnumMember]
        ActivityCenter,
        [EnumMember]
        OutlookPanels,
        [EnumMember]
        OutlookAttachDialog,
        [EnumMember]
        WebInterface,
        [EnumMember]
        Extensibility,
        [EnumMember]
        AddinExtensibility,
        [EnumMember]
        OpenDocumentWarningDialog,
        [EnumMember]
        Print,
        ZentaNorClickLocalClientFacade,
        [EnumMember]
        WordCompareDialog,
        OpenDocumentNotification,
        OutlookExtendedClientRepositoryBrowser,
        ChromeExtension
    }

    public enum BackupFileType
    {
        Document,
        Attachment,
        Original
    }
}
