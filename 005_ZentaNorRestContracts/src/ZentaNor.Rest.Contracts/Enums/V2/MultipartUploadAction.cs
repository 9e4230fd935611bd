namespace ZentaNor.Rest.Contracts.Enums.V2
{
    /// <summary>
    ///     Multipart Upload Actions
    /// </summary>
    public enum MultipartUploadAction
    {
        /// <summary>
        ///     Upload
        /// </summary>
        Upload = 0,

        /// <summary>
        ///     New Specific Version
        /// </summary>
        NewSpecificVersion = 1
    }
}
