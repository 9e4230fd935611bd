namespace ZentaNor.Client.Common.Contracts.Interfaces
{
    public interface IOpenedDocumentsSettings : IBaseSettings
    {
        /// <summary>
        /// These three thresholds are plain ints, and this contract enforces no range or unit on
        /// them.
        /// </summary>
        int CheckInterval { get; set; }

        /// <summary>
        /// Defines a number of days for "NewDocuments"
        /// </summary>
        int WarningThreshold { get; set; }

        int CheckInThreshold { get; set;}

        bool OpenedDocumentsWarningEnabled { get; set; }
    }
}
