/*
 * Lists the outcomes a REST client operation can report, marked as a data contract so each value
 * can be serialized by its name.
 */
using System.Runtime.Serialization;

namespace ZentaNor.Rest.Client
{
    /// <summary>
    /// Statuses of the operations of the REST client.
    /// </summary>
    [DataContract]
    public enum OperationStatus
    {
        /// <summary>
        /// Values are implicit integers in declaration order, starting with Successful at 0, so
        /// inserting or reordering members shifts every later number.
        /// </summary>
        [EnumMember]
        Successful,
        [EnumMember]
        Unauthenticated,
        [EnumMember]
        Unauthorized,
        [EnumMember]
        ConnectionIssue,
        [EnumMember]
        ConnectionFailed,
        [EnumMember]
        NetworkConnectionFailure,
        [EnumMember]
        DocumentsServiceAccessFailure,
        [EnumMember]
        PermanentFailure,
        [EnumMember]
        AccessDenied,
        [EnumMember]
        BadRequest,
        [EnumMember]
        EntityNotFound,
        [EnumMember]
        LocationNotFound,
        [EnumMember]
        Conflict,
        [EnumMember]
        PreconditionFailed,
        [EnumMember]
        FileTooBig,
        [EnumMember]
        Cancelled,
        /// <summary>
        /// IntentionallyCanceled is 16 and Cancelled is 15, so a check for one does not match the
        /// other.
        /// </summary>
        [EnumMember]
        IntentionallyCanceled,
        [EnumMember]
        Error,
        [EnumMember]
        OperationFailedWithCriticalError,
        /// <summary>
        /// Ok is 19, separate from Successful at 0, so a check against one does not match the
        /// other.
        /// </summary>
        [EnumMember]
        Ok,
        [EnumMember]
        DocumentCheckedoutByCurrentUser,
        [EnumMember]
        DocumentCheckedoutByOtherUser,
        [EnumMember]
        DocumentIsOnHold,
        /// <summary>
        /// VersionIsLocked is 23, and the alias at the end shares that value, so both names compare
        /// equal.
        /// </summary>
        [EnumMember]
        VersionIsLocked,
        [EnumMember]
        VersionIsOfficial,
        [EnumMember]
        EmailOpen,
        [EnumMember]
        ExternalOpen,

        // the same status under the other name a caller uses (not a data member: the first name is sent)
        VersionisLocked = VersionIsLocked
    }
}
