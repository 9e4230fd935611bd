// The strings of the client host renviDex (Visual Studio's Resources.resx, written out as a plain class): the keys that the
// host's classes read.
using System.Globalization;

namespace ZentaNor.Client.Properties
{
    public class Resources
    {
        internal Resources()
        {
        }

        public static CultureInfo Culture { get; set; }

        public static string DocumentArchived => "The document is archived and cannot be opened for editing.";
        public static string DocumentCannotBePrintedMessage => "The document cannot be printed.";
        public static string DocumentNotFound => "The document was not found on the server.";
        public static string FailedToCreateNewVersionOfDocumentMessageFormat => "A new version of '{0}' could not be created.";
        public static string FailedToObtainAttachmentAsNewVersionMessage => "The attachment of '{0}' could not be opened as a new version.";
        public static string FailedToObtainAttachmentMessage => "The attachment of '{0}' could not be opened.";
        public static string NotLastOrOfficialVersionObtainMessage => "This is not the latest or official version of the document.";
    }
}
