using System.Runtime.InteropServices;

// What the Outlook add-in's COM automation object (AddinUtilities2) hands to an outside caller when a single e-mail
// has been filed to a single location.
namespace ZentaNor.EmailManagement.Communication.FilingNotification
{
    [ComVisible(true)]
    public delegate void FilingNotification(EmailMetadata emailMetadata, ProfileAttribute[] profileAttributes);

    [ComVisible(true)]
    [ClassInterface(ClassInterfaceType.AutoDual)]
    public class EmailMetadata
    {
        public string MessageId { get; set; }

        public string Subject { get; set; }

        /// <summary>The sent time, round-trip ("O") formatted; empty when the e-mail has none.</summary>
        public string SentTime { get; set; }
    }

    [ComVisible(true)]
    [ClassInterface(ClassInterfaceType.AutoDual)]
    public class ProfileAttribute
    {
        public int Id { get; set; }

        public string RepositoryId { get; set; }

        public string Name { get; set; }

        public string[] Value { get; set; }
    }
}

namespace ZentaNor.EmailManagement.Communication.FilingNotification.Interfaces
{
    /// <summary>The events an outside caller receives from the add-in's COM automation object.</summary>
    [ComVisible(true)]
    [InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    public interface IFilingNotifiable
    {
        [DispId(1)]
        void FilingNotification(EmailMetadata emailMetadata, ProfileAttribute[] profileAttributes);
    }
}
