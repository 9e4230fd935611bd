/*
 * Carries the outcome flags of a save-as operation. Every member is a plain settable property, and
 * the nullable ints are used where a value may be absent.
 */
namespace ZentaNor.Client.Common.Contracts.Models
{
    public class ExtensibilitySaveAsOperationResult
    {
        public bool IsNew { get; set; }

        public bool IsNewVersion { get; set; }

        public int? OriginalDocumentOfficialVersion { get; set; }

        public bool IsNewCopy { get; set; }

        public int? OverwriteConfirmationResult { get; set; }

        public bool IsOfficial { get; set; }
    }
}
