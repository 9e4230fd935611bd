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
        ReadOnly = 7,
        Offline = 8,
        Checkout = 9,
        Checkedout = 10,
        DeletedFromZentaNor = 11,
        DeletedLocally = 12,
        NotActual = 13,
        ObtainedForNonEditing = 14,
        OnHold = 15,
        TooBigForUpload = 16,
        UpdatedOnZentaNor = 17,
        UploadingById = 18,
        UploadingByIdAndForcedProfiling = 19,
        CheckedIn = 20,
        CheckedOut = Checkout,
        LinkedToAnotherApplication = 21,
        SoftLocked = 22,
        Modified = 23
    }
}
