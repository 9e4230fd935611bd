namespace ZentaNor.Client.COM.States
{
    public enum EchoingFileState
    {
        /// <summary>
        /// No desired state was set for the document
        /// </summary>
        None = 1,

        /// <summary>
        /// Desired state to initialize document for view -
        /// Checkout will not be performed and user will not
        /// be able to save new version
        /// </summary>
        View = 2,

        /// <summary>
        /// Desired state to initialize document for edit -
        /// Checkout will be performed and user will be able to
        /// save new version
        /// </summary>
        Editing = 3,

        /// <summary>
        /// Desired state to initialize document for update of
        /// version in the save dialog
        /// </summary>
        Update = 4,

        /// <summary>
        /// Desired state to initialize document for creation of
        /// new document
        /// </summary>
        Create = 5,

        /// <summary>
        /// Desired state to initialize document for download of
        /// document in read only mode
        /// </summary>
        Downloading = 6,
        Checkedout = 7,
        DeletedFromZentaNor = 8,
        DeletedLocally = 9,
        NotActual = 10,
        ObtainedForNonEditing = 11,
        OnHold = 12,
        TooBigForUpload = 13,
        UpdatedOnZentaNor = 14,
        UploadingById = 15,
        UploadingByIdAndForcedProfiling = 16,
        CheckedIn = 17,
        ReadOnly = 18,
        Offline = 19,
        Checkout = 20
    }
}
