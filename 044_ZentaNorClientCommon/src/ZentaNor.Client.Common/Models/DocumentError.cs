/*
 * Describes a failure to save an Outlook item as a document. It keeps the full name, that name
 * split into a base name and an extension, and an error type that maps to a localized message. The
 * Outlook message id is held in memory only and is never serialized. The message text is not
 * stored; it is derived from the error type each time it is read.
 */
using System;
using System.IO;
using System.Runtime.Serialization;
using ZentaNor.Client.Common.Infrastructure;
using ZentaNor.Client.Common.Properties;

namespace ZentaNor.Client.Common.Models
{
    [DataContract]
    public class DocumentError
    {
        public DocumentError(string documentName, string outlookMessageId,
            SaveOutlookErrorType errorType)
        {
            this.DocumentName = documentName;
            this.OutlookMessageId = outlookMessageId;
            this.ErrorType = errorType;
            // The split is made once at construction, so later changes to DocumentName leave these
            // two parts stale; for example, "report.final.docx" gives "report.final".
            DocumentNameWithoutExtension = Path.GetFileNameWithoutExtension(documentName);
            DocumentExtension = FileNameNormalization.GetFileExtensionWithoutDot(documentName);
        }

        [DataMember]
        public string DocumentNameWithoutExtension { get; set; }

        [DataMember]
        public string DocumentExtension { get; set; }

        [DataMember]
        public string DocumentName { get; set; }

        [DataMember]
        public SaveOutlookErrorType ErrorType { get; set; }

        /// <summary>
        /// Excluded from the data contract, so it reads null on a deserialized copy.
        /// </summary>
        [IgnoreDataMember]
        public string OutlookMessageId { get; set; }

        public string ErrorMessage
        {
            get
            {
                // Looked up from Resources on every read rather than stored.
                switch (ErrorType)
                {
                    case SaveOutlookErrorType.NoExtension:
                        return Resources.OutlookErrorNoExtensionMessage;
                    case SaveOutlookErrorType.Canceled:
                        return Resources.OutlookErrorCanceledMessage;
                    case SaveOutlookErrorType.InternalOutlookError:
                        return Resources.OutlookErrorInternalOutlookErrorMessage;
                    case SaveOutlookErrorType.ServerError:
                        return Resources.OutlookErrorServerErrorMessage;
                    case SaveOutlookErrorType.Unauthenticated:
                        return Resources.OutlookErrorUnauthenticatedMessage;
                    case SaveOutlookErrorType.NoInternet:
                        return Resources.OutlookErrorNoInternetMessage;
                    case SaveOutlookErrorType.FailedToSave:
                        return Resources.OutlookErrorFailedToSaveMessage;
                    case SaveOutlookErrorType.NoRelevantDataInDatabase:
                        return Resources.OutlookErrorNoRelevantData;
                    case SaveOutlookErrorType.NoConnectionToExchangeServer:
                        return Resources.NoConnectionToExhangeServerError;
                    // Any other error type value, including an undefined value cast to the enum,
                    // throws ArgumentOutOfRangeException.
                    default:
                        throw new ArgumentOutOfRangeException();
                }
            }
        }
    }
}
