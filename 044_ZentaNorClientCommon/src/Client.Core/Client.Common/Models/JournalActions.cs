/*
 * Fixed text labels for journal actions, split into document history actions and operational
 * events, plus Echoing, the only label built at run time. Public const strings are copied into
 * referencing assemblies at compile time, so changing a value here takes effect elsewhere only
 * after those assemblies are rebuilt.
 */
namespace ZentaNor.Client.Common.Models
{
    /// <summary>
    /// Collection of journal actions that are logged into the journal
    /// </summary>
    public class JournalActions
    {
        /// <summary>
        /// The trailing space separates the prefix from the state name that Echoing appends.
        /// </summary>
        private const string ECHOING = "Echoing ";
        
        /// <summary>
        /// Fields descriptions for columns in the document history breadcrumbs
        /// </summary>
        public const string CHECKOUT = "Check out";
        public const string CHECKIN = "Check in";
        
        /// <summary>
        /// Operational journal events descriptions
        /// </summary>
        public const string APPLICATION_STARTED = "Application started";
        public const string APPLICATION_STOPPING = "Application stopping";
        public const string APPLICATION_STOPPED = "Application stopped";
        public const string UPLOAD_CONSUMED = "Upload consumed";
        public const string UPLOAD_STARTED = "Upload started";
        public const string UPLOAD_ATTACHMENT_STARTED = "Upload attachment started";
        public const string CREATED_UNOFFICIAL_VERSION_AND_UPLOAD_STARTED = "Created unofficial version. Upload started";
        public const string UPLOAD_FINISHED = "Upload finished";
        public const string GO_OFFLINE = "Application goes offline";
        public const string GO_ONLINE = "Application goes online";
        public const string MOVED_TO_BACKUP_FOLDER = "Moved to backup folder";
        public const string COPY_TO_BACKUP_FOLDER = "Copy to backup";
        public const string ATTACHMENT_COPY_TO_BACKUP_FOLDER = "Copy attachment to backup";
        public const string RETRIEVE_ATTACHMENT_IS_ECHO_STATE_FAILED = "Attachments IsEcho state retrieving was failed.";
        public const string REGISTER_DOCUMENT_HISTORY_RECORD_FAILED = "Registration of document history action has failed";

        /// <summary>
        /// Appends the enum value's ToString text, giving "Echoing " followed by the member name. A
        /// value with no defined member yields its number instead, for example "Echoing 99".
        /// </summary>
        public static string Echoing(EchoingState state)
        {
            return $"{ECHOING}{state.ToString()}";
        }
    }
}
