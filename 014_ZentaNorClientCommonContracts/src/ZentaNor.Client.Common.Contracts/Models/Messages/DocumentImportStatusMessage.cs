/*
 * Reports the progress of one import item, identified by a GUID. It carries the item size,
 * progress as a decimal, the status, and an error code and message. IsFolder is nullable, so it
 * may be left unset.
 */
namespace ZentaNor.Client.Common.Contracts.Models.Messages
{
    using System;
    using ZentaNor.DocumentImport.Contracts.Enumerations;
    using Client.Common.Contracts.Enums;

    public class DocumentImportStatusMessage
    {
        public Guid Id { get; set; }

        public long ItemSize { get; set; }

        public decimal Progress { get; set; }

        public DocumentImportProgressStatus Status { get; set; }

        public ErrorCode ErrorCode { get; set; }

        public string ErrorMessage { get; set; }

        public bool? IsFolder { get; set; }
    }
}
