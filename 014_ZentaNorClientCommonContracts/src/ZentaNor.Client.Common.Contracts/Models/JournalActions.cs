namespace ZentaNor.Client.Common.Contracts.Models
{
    /// <summary>
    /// Journal actions.
    /// </summary>
    public class JournalActions
    {
        /// <summary>
        /// The trailing space in ECHOING separates it from the state text in Echoing. All constants
        /// here are written into journal records as the action text, so changing one changes what
        /// readers of the journal see. Public const values are compiled into the assemblies that
        /// use them, so a changed value only takes effect in those assemblies after they are
        /// rebuilt.
        /// </summary>
        private const string ECHOING = "Echoing ";

        /// <summary>
        /// Checkout.
        /// </summary>
        public const string CHECKOUT = "Check out";

        /// <summary>
        /// Checkin.
        /// </summary>
        public const string CHECKIN = "Check in";
        
        /// <summary>
        /// Force check-in.
        /// </summary>
        public const string FORCE_CHECKIN = "Force check-in started";

        /// <summary>
        /// Silent Checkin.
        /// </summary>
        public const string SILENT_CHECKIN = "Silent check-in started";

        /// <summary>
        /// Detected.
        /// </summary>
        public const string CHECKED_OUT_DOCUMENT_DETECTED = "Checked-out document detected";

        /// <summary>
        /// Application started.
        /// </summary>
        public const string APPLICATION_STARTED = "Application started";

        /// <summary>
        /// Application stopping.
        /// </summary>
        public const string APPLICATION_STOPPING = "Application stopping";

        /// <summary>
        /// Application stopped.
        /// </summary>
        public const string APPLICATION_STOPPED = "Application stopped";

        /// <summary>
        /// Upload consumed.
        /// </summary>
        public const string UPLOAD_CONSUMED = "Upload consumed";

        /// <summary>
        /// Upload started.
        /// </summary>
        public const string UPLOAD_STARTED = "Upload started";

        /// <summary>
        /// UPLOAD_ATTACHMENT_STARTED.
        /// </summary>
        public const string UPLOAD_ATTACHMENT_STARTED = "Upload attachment started";
        
        /// <summary>
        /// Created unofficial version. Upload started.
        /// </summary>
        public const string CREATED_UNOFFICIAL_VERSION_AND_UPLOAD_STARTED = "Created unofficial version. Upload started";

        /// <summary>
        /// UPLOAD_FINISHED.
        /// </summary>
        public const string UPLOAD_FINISHED = "Upload finished";

        /// <summary>
        /// Application goes offline.
        /// </summary>
        public const string GO_OFFLINE = "Application goes offline";

        /// <summary>
        /// Application goes online.
        /// </summary>
        public const string GO_ONLINE = "Application goes online";

        /// <summary>
        /// Moved to backup folder.
        /// </summary>
        public const string MOVED_TO_BACKUP_FOLDER = "Moved to backup folder";

        /// <summary>
        /// Copy to backup.
        /// </summary>
        public const string COPY_TO_BACKUP_FOLDER = "Copy to backup";

        /// <summary>
        /// Copy attachment to backup.
        /// </summary>
        public const string ATTACHMENT_COPY_TO_BACKUP_FOLDER = "Copy attachment to backup";

        /// <summary>
        /// Attachments IsEcho state retrieving faild.
        /// </summary>
        public const string RETRIEVE_ATTACHMENT_IS_ECHO_STATE_FAILED = "Attachments IsEcho state retrieving was failed.";

        /// <summary>
        /// Registration of document history action has failed.
        /// </summary>
        public const string REGISTER_DOCUMENT_HISTORY_RECORD_FAILED = "Registration of document history action has failed";

        /// <summary>
        /// Registration of recent location action has failed.
        /// </summary>
        public const string REGISTER_RECENT_LOCATION_RECORD_FAILED = "Registration of recent location action has failed";

        /// <summary>
        /// Saving Email
        /// </summary>
        public const string SAVING_EMAIL = "Saving Email";

        /// <summary>
        /// Email Saving Canceled (Duplicate found)
        /// </summary>
        public const string SAVING_EMAIL_DUPLICATE_FOUND = "Email Saving Canceled (Duplicate found)";

        /// <summary>
        /// Settings has been loaded.
        /// </summary>
        public const string SETTINGS_LOADED = "Settings has been loaded";

        /// <summary>
        /// Gets OPENED action.
        /// </summary>
        public const string OPENED = "Opened";

        /// <summary>
        /// Gets CLOSED action.
        /// </summary>
        public const string CLOSED = "Closed";

        /// <summary>
        /// Gets PRINTED action.
        /// </summary>
        public const string PRINT = "Printed";

        /// <summary>
        /// Builds the action text for an echoing state change. The result is ECHOING followed by
        /// the ToString() of state, for example "Echoing " plus the state's name.
        /// </summary>
        public static string Echoing(EchoingState state)
        {
            return ECHOING + state;
        }
    }
}
